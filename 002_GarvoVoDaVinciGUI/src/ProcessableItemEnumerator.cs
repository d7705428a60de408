using System.Collections;
using System.Collections.Generic;


namespace GarvoVo.DaVinci.GUI
{
    /// <summary>
    /// Enumerates the items of a ProcessableItemCollection.
    /// </summary>
    public class ProcessableItemEnumerator: System.Collections.IEnumerable
    {
        #region Constructors and stuff
        protected ProcessableItemCollection _Collection;

        /// <summary>
        /// Constructor. Take the original collection out of the parent collection.
        /// </summary>
        /// <param name="coll"></param>
        public ProcessableItemEnumerator(ProcessableItemCollection coll)
        {
            _Collection = coll;
        }
        #endregion

        #region And the GetEnumerator() method
        /// <summary>
        /// Build the enumerator for the collection.
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Reads Count on every step, so items added or removed during enumeration change how
            // many are yielded.
            for (int i = 0; i < _Collection.Count; i++)
            {
                object currentItem = _Collection[i];
                yield return currentItem;
            }
            yield break;
        }
        /// <summary>
        /// This explicit implementation forwards to the public method, so both routes share the
        /// same iterator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
