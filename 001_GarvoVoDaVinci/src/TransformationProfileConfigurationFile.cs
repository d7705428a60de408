#region Using Directives

using System;
using System.IO;
using System.Xml;
using GarvoVo.Utility;

#endregion

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A TransformationProfileConfigurationFile object encapsulates
	///	a global transformation profile list that is stored in an
	///	external XML file.
	///
	///	This type of file can be opened and edited directly from
	///	the GUI. It can also be pulled in as a resource by a
	///	PlayoutServerConfigurationFile, which is the encapsulation
	///	of all the resources that a playout server will need to
	///	function. The transformation profiles can then by pulled
	///	from this class by reference, so that the transformation
	///	classes that will use them can refer to the transformation
	///	profile collection rather than copying it and then
	///	maintaining two separate lists.
	/// </summary>
	public class TransformationProfileConfigurationFile : TMSBConfigurationFile
	{
		#region Data Members

		/// <summary>
		/// Backing field is protected so the collection-profile branch can pass it by ref to
		/// AddTransformationProfileIfItExists; the constructor fills it before ReadData runs.
		/// </summary>
		protected TransformationProfileCollection _TransformationProfiles;

		/// <summary>
		/// Exposes the live collection rather than a copy, so other configuration files and
		/// transformation classes share one list and see the same profiles.
		/// </summary>
		public TransformationProfileCollection TransformationProfiles
		{
			get
			{
				return _TransformationProfiles;
			}
			set
			{
				_TransformationProfiles = value;
			}
		}

		#endregion Data Members

		#region Constructors

		/// <summary>
		/// Constructor. Sets collection meta-properties and reads the file.
		/// </summary>
		public TransformationProfileConfigurationFile( string configFileName )
		{
			// creating the collection that will hold the profiles
			this.TransformationProfiles = new TransformationProfileCollection();

			// setting the collection's name
			this.TransformationProfiles.Name = "Global Transformation Profile List";

			// making sure that the collection doesn't allow the same name
			// twice (because we are going to refer to transformation
			// profiles by their sub-collection
			this.TransformationProfiles.RequireUniqueNames = true;

			// Reading in the data now that we have the collection
			// set up and that we know that it is valid.
			ReadData( configFileName );
		}
		#endregion

		#region Protected Types

		/// <summary>
		/// One state per profile type, so a text node is read only against the child names of the
		/// profile it lies inside; Normal means no profile is open and text is ignored.
		/// </summary>
		protected enum ConfigProcessingState
		{
			Normal,
			AbsoluteValueProfile,
			AdditionProfile,
			ClippingProfile,
			DataRepositionAndScaleProfile,
			ExponentProfile,
			MultiplicationProfile,
			NormalizationAboutArbitraryValueProfile,
			NormalizationProfile,
			TransformationProfileCollection
		}

		#endregion Protected Types

		#region Protected Methods

		/// <summary>
		/// Walks the XML forward once with a single state. An opening profile element starts a
		/// fresh object, text inside its child elements sets its fields, and the matching closing
		/// tag adds it to the global list and returns to Normal. Elements not listed are skipped.
		/// </summary>
		protected override void ReadTypeSpecificData( Stream sourceStream )
		{
			// Reading in the config file format is somewhat tricky.
			// We are working around limitations built into the Microsoft XmlReader
			// and XmlWriter implementations (particular the XmlWriter), so the
			// solution used here -- while effective -- is somewhat convoluted.

			/* Conceptual Operation
			 * We parse through the XML one element at a time, using a series of
			 * state machines to enable us to only load certain types of data at
			 * certain points. Otherwise, when the data dictates, we can create a
			 * new TransformationProfile object and set the reader into the
			 * appropriate state that will cause it to load everything that is
			 * needed from there forward and place it into the appropriate objects.
			 * While we are in a state that causes us to load certain kinds of data
			 * into certain objects, we check each text element to see if it if
			 * one of the valid subelement names for the current element we are
			 * in. If it is, we load it as such.
			 */

			// The XmlTextReader is a forward-only, read-only stream
			// that will let us step through the config file an element
			// at a time and which will also tell us exactly what type of
			// element we're looking at.
			XmlTextReader xmlReader = new XmlTextReader( sourceStream );
			// Setting the resolver to null stops the reader from fetching external DTDs or
			// entities named in the file, so loading never reaches outside the given stream.
			xmlReader.XmlResolver = null;

			// The name of the current element that we're looking at. It will
			// change as we step through the file.
			string curElementName = "";

			// Our lone state machine for this configuration file reader.
			ConfigProcessingState curConfigProcState = ConfigProcessingState.Normal;

			// These are all of the objects that we need in order to store
			// the various types of transformation profiles and their
			// sub-elements as we read them in from the config file. The
			// idea is for a discrete profile to be held in the properly
			// typed object, and then for the entire profile to get saved
			// either to the collection being loaded or the collection of
			// another ephemeral (i.e. not global, just for the current
			// reading operation) transformation profile collection that
			// is nested at the time.
			
			// The following are all of the available types of
			// transformation profiles. The set here might get
			// smaller or larger as time marches forward, but
			// these are the known types.
			GarvoVo.DaVinci.TransformationProfiles.AbsoluteValueProfile
				tmpAbsoluteValueProfile = new GarvoVo.DaVinci.TransformationProfiles.AbsoluteValueProfile();
			// These first instances are replaced whenever a profile element opens; they exist only
			// so the variables are always assigned before the text and end-element branches use
			// them.
			GarvoVo.DaVinci.TransformationProfiles.AdditionProfile
				tmpAdditionProfile = new GarvoVo.DaVinci.TransformationProfiles.AdditionProfile();
			GarvoVo.DaVinci.TransformationProfiles.ClippingProfile
				tmpClippingProfile = new GarvoVo.DaVinci.TransformationProfiles.ClippingProfile();
			GarvoVo.DaVinci.TransformationProfiles.DataRepositionAndScaleProfile
				tmpDataRepositionAndScaleProfile = new GarvoVo.DaVinci.TransformationProfiles.DataRepositionAndScaleProfile();
			GarvoVo.DaVinci.TransformationProfiles.ExponentProfile
				tmpExponentProfile = new GarvoVo.DaVinci.TransformationProfiles.ExponentProfile();
			GarvoVo.DaVinci.TransformationProfiles.MultiplicationProfile
				tmpMultiplicationProfile = new GarvoVo.DaVinci.TransformationProfiles.MultiplicationProfile();
			GarvoVo.DaVinci.TransformationProfiles.NormalizationAboutArbitraryValueProfile
				tmpNormalizationAboutArbitraryValueProfile = new GarvoVo.DaVinci.TransformationProfiles.NormalizationAboutArbitraryValueProfile();
			NormalizationProfile
				tmpNormalizationProfile = new NormalizationProfile();
			// Mush this is a cheesy hack... we have to declare the
			// collection explicitly so that when we are trying to save
			// it at the end of it all we have a type that we know we can
			// call AddTransformationProfile with which will assure that
			// no one nests one of the transformation profile collections
			// within itself..
			TransformationProfileCollection
				tmpTransformationProfileColleciton = new TransformationProfileCollection();
			// ...mush.

			// We read through the config file now one element at a time...
			while ( xmlReader.Read() )
			{
				// when we read a node, the xmlReader tells us what
				// type of node it is, so we can handle each type individually...
				switch ( xmlReader.NodeType )
				{
					// Any opening tag updates curElementName, so a later text node is matched
					// against the innermost element seen most recently.
					case XmlNodeType.Element:
						// keeping our current element name up-to-date
						curElementName = xmlReader.Name;

						// Is the machine in the normal mode?
						if ( curConfigProcState == ConfigProcessingState.Normal )
						{
							// If we have hit the start of any of these elements,
							// we put ourselves directly into the appropriate
							// state and let it handle the rest of the data.
							switch ( curElementName )
							{
								// A new object per element keeps values from an earlier profile of
								// the same type from leaking into this one.
								case "AbsoluteValueProfile":
									tmpAbsoluteValueProfile = new GarvoVo.DaVinci.TransformationProfiles.AbsoluteValueProfile();
									curConfigProcState = ConfigProcessingState.AbsoluteValueProfile;
									break;

								case "AdditionProfile":
									tmpAdditionProfile = new GarvoVo.DaVinci.TransformationProfiles.AdditionProfile();
									curConfigProcState = ConfigProcessingState.AdditionProfile;
									break;

								case "ClippingProfile":
									tmpClippingProfile = new GarvoVo.DaVinci.TransformationProfiles.ClippingProfile();
									curConfigProcState = ConfigProcessingState.ClippingProfile;
									break;

								case "DataRepositionAndScaleProfile":
									tmpDataRepositionAndScaleProfile = new GarvoVo.DaVinci.TransformationProfiles.DataRepositionAndScaleProfile();
									curConfigProcState = ConfigProcessingState.DataRepositionAndScaleProfile;
									break;

								case "ExponentProfile":
									tmpExponentProfile = new GarvoVo.DaVinci.TransformationProfiles.ExponentProfile();
									curConfigProcState = ConfigProcessingState.ExponentProfile;
									break;

								case "MultiplicationProfile":
									tmpMultiplicationProfile = new GarvoVo.DaVinci.TransformationProfiles.MultiplicationProfile();
									curConfigProcState = ConfigProcessingState.MultiplicationProfile;
									break;

								case "NormalizationAboutArbitraryValueProfile":
									tmpNormalizationAboutArbitraryValueProfile = new GarvoVo.DaVinci.TransformationProfiles.NormalizationAboutArbitraryValueProfile();
									curConfigProcState = ConfigProcessingState.NormalizationAboutArbitraryValueProfile;
									break;

								case "NormalizationProfile":
									tmpNormalizationProfile = new NormalizationProfile();
									curConfigProcState = ConfigProcessingState.NormalizationProfile;
									break;

								case "TransformationProfileCollection":
									tmpTransformationProfileColleciton = new TransformationProfileCollection();
									curConfigProcState = ConfigProcessingState.TransformationProfileCollection;
									break;

								// Unknown elements met in the Normal state are ignored and leave
								// the state unchanged.
								default:
									break;
							}
						}

						// Profile starts are recognised only in Normal, so a profile element
						// nested in another profile is read as a child name, not as a new profile.
						break;

					// On a closing tag only the name matching the open state ends the profile;
					// closing tags of child elements such as Name leave the state as it is.
					case XmlNodeType.EndElement:
						// keeping our current element name up-to-date
						curElementName = xmlReader.Name;

						// When we hit the end of an element, check and see if we
						// just finished reading in a transformation profile.
						// If we did, then add it to the global list and go
						// back to the normal state.
						switch ( curConfigProcState )
						{
							case ConfigProcessingState.AbsoluteValueProfile:
								if ( curElementName == "AbsoluteValueProfile" )
								{
									// The profile is added only at its closing tag, so it carries
									// every field read so far. If the collection rejects a name it
									// already holds, that happens here.
									TransformationProfiles.AddTransformationProfile(
										tmpAbsoluteValueProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.AdditionProfile:
								if ( curElementName == "AdditionProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpAdditionProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.ClippingProfile:
								if ( curElementName == "ClippingProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpClippingProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.DataRepositionAndScaleProfile:
								if ( curElementName == "DataRepositionAndScaleProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpDataRepositionAndScaleProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.ExponentProfile:
								if ( curElementName == "ExponentProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpExponentProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.MultiplicationProfile:
								if ( curElementName == "MultiplicationProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpMultiplicationProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.NormalizationAboutArbitraryValueProfile:
								if ( curElementName == "NormalizationAboutArbitraryValueProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpNormalizationAboutArbitraryValueProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.NormalizationProfile:
								if ( curElementName == "NormalizationProfile" )
								{
									TransformationProfiles.AddTransformationProfile(
										tmpNormalizationProfile );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;

							// A collection is added to the global list like any other profile,
							// after all its SubProfileName references are resolved.
							case ConfigProcessingState.TransformationProfileCollection:
								if ( curElementName == "TransformationProfileCollection" )
								{
									// Adding through the collection-typed variable uses
									// AddTransformationProfile on a known collection type rather
									// than a generic profile reference.
									TransformationProfiles.AddTransformationProfile(
										tmpTransformationProfileColleciton );
									curConfigProcState = ConfigProcessingState.Normal;
								}
								break;
						}
						break;

					// Whitespace between elements also arrives here. Trimming it and matching on
					// the current element name picks out the values; text under an unrecognised
					// name is dropped.
					case XmlNodeType.Text:
						// We never know when we've hit a text node, because
						// there are often several blank lines between one
						// element and the next. We should grab anything that
						// looks like it might be a value.

						// This is kind of funky and a bit flaky, but it works.
						string curNodeValue = xmlReader.Value.Trim();

						// Waid, so, this method isn't bulletproof. We use our trick
						// of matching the text to the element name that we're in
						// at the time to interpret the otherwise context-free text,
						// but it would be possible to have a text element as a child
						// of an element that has a name that happens to be valid
						// for the element that we're interpreting it as being a child
						// of right now...

						// Unless someone were to actually craft an XML file with such
						// a structure, this would be a non-issue, but it would be really
						// easy to do. My fix right now is to use a seperate state for each
						// element, so there will be a certain amount of cut-paste-modify
						// to get the switch blocks correct, but it's a one-time cost.

						switch ( curConfigProcState )
						{
							// Each state has its own list of child names, so a name such as Amount
							// is read only by the profile types that define it.
							case ConfigProcessingState.AbsoluteValueProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpAbsoluteValueProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpAbsoluteValueProfile.Description = curNodeValue.Trim();
										break;
								}
								break;

							case ConfigProcessingState.AdditionProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpAdditionProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpAdditionProfile.Description = curNodeValue.Trim();
										break;

									case "Amount":
										tmpAdditionProfile.Amount =
											FormatConverter.StringToFloat( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.ClippingProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpClippingProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpClippingProfile.Description = curNodeValue.Trim();
										break;

									// A LowerBound element both turns lower clipping on and sets
									// its value; if the element is absent, that side stays as the
									// new object leaves it.
									case "LowerBound":
										tmpClippingProfile.ClipInputDataLower = true;
										tmpClippingProfile.ClipInputDataLowerValue = FormatConverter.StringToFloat( curNodeValue );
										break;

									// Same rule for the upper side: having the element present is
									// what turns upper clipping on.
									case "UpperBound":
										tmpClippingProfile.ClipInputDataUpper = true;
										tmpClippingProfile.ClipInputDataUpperValue = FormatConverter.StringToFloat( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.DataRepositionAndScaleProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpDataRepositionAndScaleProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpDataRepositionAndScaleProfile.Description = curNodeValue.Trim();
										break;

									// As with clipping, having the element present sets the
									// matching SetOutput flag as well as the bound.
									case "OutputLowerBound":
										tmpDataRepositionAndScaleProfile.SetOutputLowerBound = true;
										tmpDataRepositionAndScaleProfile.OutputLowerBound = FormatConverter.StringToFloat( curNodeValue );
										break;

									case "OutputUpperBound":
										tmpDataRepositionAndScaleProfile.SetOutputUpperBound = true;
										tmpDataRepositionAndScaleProfile.OutputUpperBound = FormatConverter.StringToFloat( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.ExponentProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpExponentProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpExponentProfile.Description = curNodeValue.Trim();
										break;

									case "Amount":
										tmpExponentProfile.Amount =
											FormatConverter.StringToFloat( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.MultiplicationProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpMultiplicationProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpMultiplicationProfile.Description = curNodeValue.Trim();
										break;

									case "Amount":
										tmpMultiplicationProfile.Amount =
											FormatConverter.StringToFloat( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.NormalizationAboutArbitraryValueProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpNormalizationAboutArbitraryValueProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpNormalizationAboutArbitraryValueProfile.Description = curNodeValue.Trim();
										break;

									// This profile type reads the same child names as
									// NormalizationProfile, plus the center point, the
									// independence flag and the output bounds.
									case "InputCenterPoint":
										tmpNormalizationAboutArbitraryValueProfile.InputCenterPoint = FormatConverter.StringToFloat( curNodeValue );
										break;

									// The text goes through the base class StringToBool; its
									// accepted forms are defined there.
									case "NormalizeUpperAndLowerIndependently":
										tmpNormalizationAboutArbitraryValueProfile.NormalizeUpperAndLowerIndependently = StringToBool( curNodeValue );
										break;

									case "OutputLowerBound":
										tmpNormalizationAboutArbitraryValueProfile.OutputLowerBound = FormatConverter.StringToFloat( curNodeValue );
										break;

									case "OutputUpperBound":
										tmpNormalizationAboutArbitraryValueProfile.OutputUpperBound = FormatConverter.StringToFloat( curNodeValue );
										break;

									// The stance text is converted by the static
									// NormalizationStanceFromString on NormalizationProfile for
									// both normalization profile types.
									case "Stance":
										tmpNormalizationAboutArbitraryValueProfile.Stance = NormalizationProfile.NormalizationStanceFromString( curNodeValue );
										break;

									case "QuantizationStepCount":
										tmpNormalizationAboutArbitraryValueProfile.QuantizationStepCount = FormatConverter.StringToInt( curNodeValue );
										break;

									case "Threshold":
										tmpNormalizationAboutArbitraryValueProfile.Threshold = FormatConverter.StringToFloat( curNodeValue );
										break;

									case "ThresholdRepetitions":
										tmpNormalizationAboutArbitraryValueProfile.ThresholdRepetitions = FormatConverter.StringToInt( curNodeValue );
										break;

									case "SearchWidth":
										tmpNormalizationAboutArbitraryValueProfile.SearchWidth = FormatConverter.StringToInt( curNodeValue );
										break;

									case "Backlash":
										tmpNormalizationAboutArbitraryValueProfile.Backlash = FormatConverter.StringToInt( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.NormalizationProfile:
								switch ( curElementName )
								{
									case "Name":
										tmpNormalizationProfile.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpNormalizationProfile.Description = curNodeValue.Trim();
										break;

									case "Stance":
										tmpNormalizationProfile.Stance = NormalizationProfile.NormalizationStanceFromString( curNodeValue );
										break;

									case "QuantizationStepCount":
										tmpNormalizationProfile.QuantizationStepCount = FormatConverter.StringToInt( curNodeValue );
										break;

									case "Threshold":
										tmpNormalizationProfile.Threshold = FormatConverter.StringToFloat( curNodeValue );
										break;

									case "ThresholdRepetitions":
										tmpNormalizationProfile.ThresholdRepetitions = FormatConverter.StringToInt( curNodeValue );
										break;

									case "SearchWidth":
										tmpNormalizationProfile.SearchWidth = FormatConverter.StringToInt( curNodeValue );
										break;

									case "Backlash":
										tmpNormalizationProfile.Backlash = FormatConverter.StringToInt( curNodeValue );
										break;
								}
								break;

							case ConfigProcessingState.TransformationProfileCollection:
								switch ( curElementName )
								{
									case "Name":
										tmpTransformationProfileColleciton.Name = curNodeValue.Trim();
										break;

									case "Description":
										tmpTransformationProfileColleciton.Description = curNodeValue.Trim();
										break;

									// Sub-profiles are resolved by name against the global list as
									// it stands when this text is read, so a referenced profile
									// must appear earlier in the file. This is why the constructor
									// requires unique names.
									case "SubProfileName":
										// We need to find the named sub-profile and copy it into
										// our current collection according to the current state

										string subProfileName = curNodeValue.Trim();

										// Checking to see if the transformation profile with the name
										// we're looking for exists and putting a reference to it in
										// the proper collection (and throwing an exception if we don't
										// find what it is we're looking for...
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref _TransformationProfiles,
											ref tmpTransformationProfileColleciton,
											subProfileName,
											"The global transformation profile list" );

										break;
								}
								break;
						}
						break;

					// The reader does not report attributes as separate nodes during Read, so
					// attributes in the file never reach this branch.
					case XmlNodeType.Attribute:
						break;

					default:
						break;
				}
			}
		}

		#endregion Protected Methods
	}
}
