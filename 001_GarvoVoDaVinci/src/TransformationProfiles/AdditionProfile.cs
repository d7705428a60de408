using System.Xml.Serialization;

using GarvoVo.Utility;

namespace GarvoVo.DaVinci.TransformationProfiles {
    /// <summary>
    /// A class that produces code to perform addition of a scalar (floating-point) number.
    /// </summary>
    public class AdditionProfile : SimpleMathProfile {
        #region constructors

        public AdditionProfile()
            : base() {
        }

        #endregion

        #region TransformationProfile member methods

        /// <summary>
        /// Produces code to perform addition of a scalar (floating-point) number.
        /// </summary>
        /// <param name="scriptObject"></param>
        /// <returns></returns>
        public override string WrapScriptObjectInTransformationCode(string scriptObject) {
            // Parentheses keep the addition grouped when this output is wrapped again by a later
            // profile, such as a multiplication.
            return "(" + scriptObject + " + " + FormatConverter.FloatToString(this.Amount) + ")";
        }

        /// <summary>
        /// Gets the name of this type of transformation profile. This function should be declared in all TransformationProfile subclasses.
        /// </summary>
        /// <returns></returns>
        public override string GetProfileTypeName() {
            return "Addition";
        }

        #endregion
    }
}
