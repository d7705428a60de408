using System;
using System.Xml.Serialization;

namespace GarvoVo.DaVinci {
    /// <summary>
    /// A class that stores a collection of TransformationProfile objects, which can also be treated as a single transformation.
    /// </summary>
    /// <remarks>
    /// <para>As a subclass of TransformationProfile, you can basically treat a TransformationProfileCollection is a single object, albeit a profile that is performed by reference to a number of other profiles.</para>
    /// </remarks>
    public class TransformationProfileCollection : TransformationProfile {
        #region member variables and properties

        /// <summary>
        /// Backing field for TransformationProfiles property.
        /// </summary>
        protected TransformationProfile[] _TransformationProfiles;

        /// <summary>
        /// The TransformationProfiles in this collection.
        /// </summary>
        public TransformationProfile[] TransformationProfiles {
            get {
                return _TransformationProfiles;
            }
            set {
                _TransformationProfiles = value;
            }
        }

        /// <summary>
        /// Backing field for RequireUniqueNames property.
        /// </summary>
        protected bool _RequireUniqueNames;

        /// <summary>
        /// Specifies whether or not this collection will refuse to add a TransformationProfile with a name string that is identical to the name of one of the other profiles contained in the collection.
        /// </summary>
        public bool RequireUniqueNames {
            get {
                return _RequireUniqueNames;
            }
            set {
                _RequireUniqueNames = value;
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Creates a new, empty TransformationProfileCollection.
        /// </summary>
        public TransformationProfileCollection()
            : base() {
            this.TransformationProfiles = new TransformationProfile[0];
            this.RequireUniqueNames = false;
        }

        #endregion

        #region TransformationProfile member methods

        /// <summary>
        /// Adds a TransformationProfile to the collection.
        /// </summary>
        /// <remarks>
        /// The item will not be added to the collection if the RequireUniqueNames flag is enabled and the collection already contains a profile with the same name as the new profile.
        /// </remarks>
        /// <param name="newProfile"></param>
        public void AddTransformationProfile(TransformationProfile newProfile) {
            if (this.RequireUniqueNames) {
                // The uniqueness check is case-sensitive, so "Gain" and "gain" may both be added
                // even when unique names are required.
                if (ContainsTransformationProfile(newProfile.Name)) {
                    throw new ArgumentException("The collection already contains a transformation profile named '" + newProfile.Name + "', and duplicate names are not allowed under the current configuration.");
                }
            }

            // A null or empty array is replaced with a fresh one-slot array; otherwise the array
            // grows by one, so each add copies the whole array.
            if (_TransformationProfiles == null || _TransformationProfiles.Length == 0) {
                this.TransformationProfiles = new TransformationProfile[1];
            }
            else {
                // Array.Resize works on the backing field through ref, because a property cannot
                // be passed by reference.
                Array.Resize(ref _TransformationProfiles, _TransformationProfiles.Length + 1);
            }

            // New profiles always go at the end, and that order is the order in which
            // WrapScriptObjectInTransformationCode applies them.
            this.TransformationProfiles[this.TransformationProfiles.Length - 1] = newProfile;
        }

        /// <summary>
        /// Adds an array of TransformationProfiles to the collection.
        /// </summary>
        /// <remarks>
        /// Null-valued items in the array are gracefully ignored and are not added to the collection.
        /// </remarks>
        /// <param name="newProfiles"></param>
        public void AddTransformationProfile(TransformationProfile[] newProfiles) {
            // Nulls are skipped here, but the single-item overload has no such check, so the name
            // checks that read Name on every element rely on this filtering.
            for (int i = 0; i < newProfiles.Length; i++) {
                if (newProfiles[i] != null) {
                    AddTransformationProfile(newProfiles[i]);
                }
            }
        }

        /// <summary>
        /// Checks whether the collection contains a TransformationProfile with a specific name. The check is case-sensitive.
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public bool ContainsTransformationProfile(string profileName) {
            return ContainsTransformationProfile(profileName, true);
        }

        /// <summary>
        /// Checks whether the collection contains a TransformationProfile with a specific name, optionally using a case-sensitive comparison.
        /// </summary>
        /// <param name="profileName"></param>
        /// <param name="caseSensitive"></param>
        /// <returns></returns>
        public bool ContainsTransformationProfile(string profileName, bool caseSensitive) {
            if (this.TransformationProfiles == null) {
                return false;
            }

            // When the comparison is case-insensitive both sides are lower-cased with the current
            // culture, so results can vary with the culture settings.
            string testProfileNameComp = profileName;
            if (!caseSensitive) {
                testProfileNameComp = testProfileNameComp.ToLower();
            }

            for (int i = 0; i < this.TransformationProfiles.Length; i++) {
                // Every stored profile is assumed to be non-null; a null entry throws when its
                // Name is read.
                string profileNameComp = this.TransformationProfiles[i].Name;
                if (!caseSensitive) {
                    profileNameComp = profileNameComp.ToLower();
                }

                if (testProfileNameComp == profileNameComp) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the name of a TransformationProfile from the collection. The name comparison is not case-sensitive.
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public string GetCaseInsensitiveTransformationProfileName(string profileName) {
            if (this.TransformationProfiles != null) {
                string testProfileNameComp = profileName.ToLower();
                for (int i = 0; i < this.TransformationProfiles.Length; i++) {
                    // Returns the stored spelling of the name, which lets error messages show the
                    // user the exact capitalisation that exists.
                    string profileNameComp = this.TransformationProfiles[i].Name.ToLower();
                    if (testProfileNameComp == profileNameComp) {
                        return this.TransformationProfiles[i].Name;
                    }
                }
            }

            // Throws rather than returning null, so callers should check
            // ContainsTransformationProfile(name, false) first.
            throw new ArgumentException("The collection does not contain a transformation profile named '" + profileName + "'.");
        }

        /// <summary>
        /// Gets a TransformationProfile from the collection by its name.
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public TransformationProfile GetTransformationProfile(string profileName) {
            if (this.TransformationProfiles != null) {
                for (int i = 0; i < this.TransformationProfiles.Length; i++) {
                    // Exact, case-sensitive match; with duplicate names allowed, the earliest
                    // profile with that name wins.
                    if (this.TransformationProfiles[i].Name == profileName) {
                        return this.TransformationProfiles[i];
                    }
                }
            }

            throw new ArgumentException("The collection does not contain a transformation profile named '" + profileName + "'.");
        }

        /// <summary>
        /// Gets the collection-wide index of a TransformationProfile by its name.
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        public int GetTransformationProfileNumber(string profileName) {
            if (this.TransformationProfiles != null) {
                for (int i = 0; i < this.TransformationProfiles.Length; i++) {
                    if (this.TransformationProfiles[i].Name == profileName) {
                        return i;
                    }
                }
            }

            throw new ArgumentException("The collection does not contain a transformation profile named '" + profileName + "'.");
        }

        /// <summary>
        /// Gets a TransformationProfile from the collection by its collection-wide index.
        /// </summary>
        /// <param name="profileNumber"></param>
        /// <returns></returns>
        public TransformationProfile GetTransformationProfile(int profileNumber) {
            return this.TransformationProfiles[profileNumber];
        }

        /// <summary>
        /// Removes a TransformationProfile from the collection by its collection-wide index.
        /// </summary>
        /// <param name="profileNumber"></param>
        public void RemoveTransformationProfile(int profileNumber) {
            // Computed before the range check so the error message can report the highest valid
            // index, e.g. 3 profiles give a newSize of 2.
            int newSize = this.TransformationProfiles.Length - 1;

            // Only the upper bound is checked; a negative index skips this and leads to every
            // element being copied, overflowing the shorter array.
            if (!(profileNumber < this.TransformationProfiles.Length)) {
                throw new System.ArgumentOutOfRangeException("The maximum index of the collection is currently " + newSize.ToString() + ", which is lower than the specified index (" + profileNumber.ToString() + ").");
            }

            TransformationProfile[] newProfileArray = new TransformationProfile[newSize];

            for (int i = 0; i < this.TransformationProfiles.Length; i++) {
                if (i != profileNumber) {
                    int newIndex = i;
                    // Items after the removed one shift down by one slot, e.g. removing index 1 of
                    // [a,b,c] yields [a,c].
                    if (i > profileNumber) {
                        newIndex--;
                    }
                    newProfileArray[newIndex] = this.TransformationProfiles[i];
                }
            }

            this.TransformationProfiles = newProfileArray;
        }

        /// <summary>
        /// Removes a TransformationProfile from the collection by its name.
        /// </summary>
        /// <param name="profileName"></param>
        public void RemoveTransformationProfile(string profileName) {
            RemoveTransformationProfile(GetTransformationProfileNumber(profileName));
        }

        /// <summary>
        /// Gets a wrapped version of a string, where the string is wrapped in all of the transformation profiles that are used in this collection.
        /// </summary>
        /// <remarks>
        /// <para>The profiles are "wrapped" in the order that they appear in the collection.</para>
        /// </remarks>
        /// <param name="scriptObject"></param>
        /// <returns>The wrapped string.</returns>
        public override string WrapScriptObjectInTransformationCode(string scriptObject) {
            string wrappedCode = scriptObject;

            if (this.TransformationProfiles != null) {
                for (int i = 0; i < this.TransformationProfiles.Length; i++) {
                    // Each profile wraps the result of the one before, so the first profile ends
                    // up innermost, e.g. [Add 1, Add 2] on x gives ((x + 1) + 2).
                    wrappedCode = this.TransformationProfiles[i].WrapScriptObjectInTransformationCode(wrappedCode);
                }
            }

            return wrappedCode;
        }

        /// <summary>
        /// Sorts the TransformationProfiles in the collection using their default comparison.
        /// </summary>
        public void SortByName() {
            // Array.Sort uses the elements' IComparable implementation, so it fails if
            // TransformationProfile has none; the resulting order changes the wrapping order.
            Array.Sort(this.TransformationProfiles);
        }

        /// <summary>
        /// Determines, from a source collection, whether a profile with a specific name exists, and throws an ArgumentException if it doesn't. Otherwise, adds the profile to the destination collection.
        /// </summary>
        /// <param name="sourceCollection"></param>
        /// <param name="destinationCollection"></param>
        /// <param name="profileName"></param>
        /// <param name="referenceSourceName"></param>
        public static void AddTransformationProfileIfItExists(ref TransformationProfileCollection sourceCollection, ref TransformationProfileCollection destinationCollection, string profileName, string referenceSourceName) {
            // An exact-name match is tried first; only when it fails is a case-insensitive search
            // used, and only to improve the error message.
            if (sourceCollection.ContainsTransformationProfile(profileName)) {
                destinationCollection.AddTransformationProfile(sourceCollection.GetTransformationProfile(profileName));
                return;
            }

            string additionalInfo = referenceSourceName + " contains a reference to a transformation profile named '" + profileName + ", but this profile was not found in the the source collection.";

            // A near-miss differing only in capitalisation is named in the message, because
            // references must match case exactly.
            if (sourceCollection.ContainsTransformationProfile(profileName, false)) {
                additionalInfo += " the source collection does contain a profile named '" + sourceCollection.GetCaseInsensitiveTransformationProfileName(profileName) + "'. Profile names are case-sensitive. If this is the profile you intended to reference, please correct the capitalization of the profile names to match.";
            }

            additionalInfo += " Please correct or remove the reference.";

            throw new System.ArgumentException(additionalInfo);
        }

        #endregion
    }
}
