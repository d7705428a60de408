using System;
using System.Collections;
using System.Text;

namespace GarvoVo.DaVinci
{
    /// <summary>
    /// A logical collection of GreyscaleChannel objects.
    /// Such a grouping has no meaning from the perspective of display or
    /// output, however at a higher level such a grouping of related channels
    /// can be processed together (via transformations or moment cube creation
    /// for instance) or related channels can rest in the same folders.
    /// </summary>
    public class GreyscaleChannelSet
    {
        /// <summary>
        /// The ImageCube object of which this GreyscaleChannelSet is a part.
        /// </summary>
        protected ImageCube _ParentCube;

        /// <summary>
        /// The name of this channel set.
        /// This is used as a default folder name for the GreyscaleChannel
        /// objects contained in this collection.
        /// </summary>
        protected string _ChannelSetName;

        /// <summary>
        /// A list of the SpectralBand objects on which the channels in this
        /// set are based. Every GreyscaleChannel in this collection has to
        /// use an identical list of SpectralBand objects.
        /// </summary>
        protected SpectralBand[] _SpectralBands;

        /// <summary>
        /// A collection of the channels in this set.
        /// The channels in this collection will not necessarily all be
        /// rendered side-by-side in a group of greyscale images; a channel
        /// may use up to three bands to create a colour channel, so every
        /// GreyscaleChannel can be used to create RGB images.
        /// </summary>
        protected GreyscaleChannel[] _Channels;

        /// <summary>
        /// The Band Combine methods that are enebled for this GreyscaleChannelSet
        /// object.
        /// </summary>
        protected BandCombineMethod _BandCombineMethods;

        /// <summary>
        /// When an image set is analyzing its channels and scripting up decisions
        /// regarding whether backbuffer or file IO operations are necessary, it needs
        /// to have a count of what file writes of the channels it generates are likely
        /// to occur. This might not actually happen, if the channel set has a whole
        /// bunch of transformations to apply. For this the set would also have to know
        /// what data will have to be read back from disk, so file reads can also be
        /// taken into account.
        /// </summary>
        protected int _FileCountWillBeWritten;

        /// <summary>
        /// The number of file writes that would occur if all the intermediate files
        /// weren't already written on disk.
        /// </summary>
        protected int _FileCountWillBeSkipped;
        
        /// <summary>
        /// The size of the window that will be used if the
        /// channel set requires a MomentCube and the SDEV mode
        /// is selected.
        /// </summary>
        protected int _MomentCubeWindowSize;
        
        /// <summary>
        /// A flag which, if true, indicates that the channels in this
        /// channel set should be displayed together in various
        /// greyscale and RGB images.
        /// </summary>
        protected bool _UseAsThreeChannelChannels;

        /// <summary>
        /// Collection of parameters that are to be applied to the input images
        /// used in this set, before image data is passed into the various IO
        /// channels this channel set belongs to.
        /// </summary>
        protected TransformationProfileCollection _InputTransformations;

        /// <summary>
        /// Collection of parameters that are to be applied to the output images
        /// used in this set, just before they are written to disk.
        /// </summary>
        protected TransformationProfileCollection _OutputTransformations;

        //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// The ImageCube object of which this GreyscaleChannelSet is a part.
        /// </summary>
        public ImageCube ParentCube
        {
            get { return _ParentCube; }
            set { _ParentCube = value; }
        }
        

        /// <summary>
        /// The name of this channel set.
        /// This is used as a default folder name for the GreyscaleChannel
        /// objects contained in this collection.
        /// </summary>
        public string ChannelSetName
        {
            get { return _ChannelSetName; }
            set { _ChannelSetName = value; }
        }
        
        
        /// <summary>
        /// A list of the SpectralBand objects on which the channels in this
        /// set are based. Every GreyscaleChannel in this collection has to
        /// use an identical list of SpectralBand objects.
        /// </summary>
        public SpectralBand[] SpectralBands
        {
            get { return _SpectralBands; }
            set { _SpectralBands = value; }
        }
        
        
        /// <summary>
        /// A collection of the channels in this set. 
        /// The channels in this collection will not necessarily all be
        /// rendered side-by-side in a group of greyscale images; a channel
        /// may use up to three bands to create a colour channel, so every
        /// GreyscaleChannel can be used to create RGB images.
        /// </summary>
        public GreyscaleChannel[] Channels
        {
            get { return _Channels; }
            set { _Channels = value; }
        }


        /// <summary>
        /// The Band Combine methods that are enebled for this GreyscaleChannelSet
        /// object.
        /// </summary>
        public BandCombineMethod BandCombineMethods
        {
            get { return _BandCombineMethods; }
            set { _BandCombineMethods = value; }
        }


        /// <summary>
        /// When an image set is analyzing its channels and scripting up decisions
        /// regarding whether backbuffer or file IO operations are necessary, it needs
        /// to have a count of what file writes of the channels it generates are likely
        /// to occur. This might not actually happen, if the channel set has a whole
        /// bunch of transformations to apply. For this the set would also have to know
        /// what data will have to be read back from disk, so file reads can also be
        /// taken into account.
        /// </summary>
        public int FileCountWillBeWritten
        {
            get { return _FileCountWillBeWritten; }
        }


        /// <summary>
        /// The number of file writes that would occur if all the intermediate files
        /// weren't already written on disk
        /// </summary>
        public int FileCountWillBeSkipped
        {
            get { return _FileCountWillBeSkipped; }
        }
        
        /// <summary>
        /// The size of the window that will be used if the
        /// channel set requires a MomentCube and the SDEV mode
        /// is selected.
        /// </summary>
        public int MomentCubeWindowSize
        {
          get { return _MomentCubeWindowSize; }
          set { _MomentCubeWindowSize = value; }
        }
        
        /// <summary>
        /// A flag which, if true, indicates that the channels in this
        /// channel set should be displayed together in various
        /// greyscale and RGB images.
        /// </summary>
        public bool UseAsThreeChannelChannels
        {
          get { return _UseAsThreeChannelChannels; }
          set { _UseAsThreeChannelChannels = value; }
        }

        //////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Collection of parameters that are to be applied to the input images
        /// used in this set, before image data is passed into the various IO
        /// channels this channel set belongs to.
        /// </summary>
        public TransformationProfileCollection InputTransformations
        {
          get { return _InputTransformations; }
          set { _InputTransformations = value; }
        }

        /// <summary>
        /// Collection of parameters that are to be applied to the output images
        /// used in this set, just before they are written to disk.
        /// </summary>
        public TransformationProfileCollection OutputTransformations
        {
          get { return _OutputTransformations; }
          set { _OutputTransformations = value; }
        }

        /// <summary>
        /// Default constructor/
        /// </summary>
        /// <param name="parentCube">The ImageCube object to which this
        /// GreyscaleChannelSet will belong. This value cannot be null.</param>
        public GreyscaleChannelSet(ImageCube parentCube)
        {
            // The parent cube is required, and a null argument raises NullReferenceException
            // rather than ArgumentNullException, so callers catching argument exceptions will not
            // see it.
            if (parentCube == null)
            {
                throw new System.NullReferenceException("The parent cube cannot be null.");
            }
            ParentCube = parentCube;
            // Every array and collection starts empty rather than null, so IsEmpty, AddChannel and
            // the script builders can read Length without a null check on a freshly built set.
            _ChannelSetName = "";
            _SpectralBands = new SpectralBand[0];
            _Channels = new GreyscaleChannel[0];
            _BandCombineMethods = DaVinci.BandCombineMethod.None;
            _FileCountWillBeWritten = 0;
            _FileCountWillBeSkipped = 0;
            // A window size of 1 is the starting value for the moment cube window used in SDEV
            // mode.
            _MomentCubeWindowSize = 1;
            // New sets display their channels together by default.
            UseAsThreeChannelChannels = true;
            InputTransformations = new TransformationProfileCollection();
            OutputTransformations = new TransformationProfileCollection();
        }
        
        /// <summary>
        /// Given a BandCombineMethod that can represent multiple BandCombine
        /// methods, determine whether the method given as the method argument
        /// is incldued in the methods argument. If a specific method is
        /// selected by the method argument, this function will return true
        /// only if the same method is also selected by the methods argument.
        /// However, if the method argument is used to select BandCombineMethod.All,
        /// this function will return true if any value is selected by methods.
        /// </summary>
        /// <param name="methods">A value of type BandCombineMethod that might represent
        /// more than one method.</param>
        /// <param name="method">The method for which this function tests in
        /// the first argument. This cannot be a value which represents
        /// multiple values.</param>
        /// <returns>True if the method in the second argument is included
        /// in the value in the first argument. However, if the value in
        /// the second argument is BandCombineMethod.ALL, then this function
        /// returns true if any value is enabled by the value in the first
        /// argument. The function returns false if none of the methods selected
        /// by the second argument are selected by the first argument.</returns>
        public static bool BandCombineMethodEnabled(BandCombineMethod methods,
            BandCombineMethod method)
        {
            // True when any bit of method is also set in methods, so a method holding every flag
            // matches any enabled method, and BandCombineMethod.None (no bits) never matches.
            if ((method & methods) != BandCombineMethod.None)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Determines whether this GreyscaleChannelSet object uses a given
        /// BandCombineMethod. This function will return true if ANY of these
        /// GreyscaleChannel objects is assigned the method given as the method
        /// argument.
        /// </summary>
        /// <param name="method">The method for which this function tests the
        /// GreyscaleChannel objects contained in this GreyscaleChannelSet. This
        /// cannot be a value which represents multiple values.</param>
        /// <returns>True if and only if any of the GreyscaleChannel objects
        /// in this set use the specified BandCombineMethod.</returns>
        public bool UsesBandCombineMethod(BandCombineMethod method)
        {
            // This tests the set-level flags, which AddChannel accumulates from each channel, not
            // the channels themselves.
            return BandCombineMethodEnabled(BandCombineMethods, method);
        }
        
        /// <summary>
        /// Adds a BandCombineMethod to the value of the BandCombineMethods
        /// property.
        /// </summary>
        /// <param name="method">The new BandCombineMethod to enable.</param>
        public void AddBandCombineMethod(BandCombineMethod method)
        {
            // Bitwise OR, so adding a method that is already enabled changes nothing.
            BandCombineMethods |= method;
        }
        
        /// <summary>
        /// Removes a BandCombineMethod from the value of the BandCombineMethods
        /// property.
        /// </summary>
        /// <param name="method">The BandCombineMethod to remove.</param>
        public void RemoveBandCombineMethod(BandCombineMethod method)
        {
            // Clears only the bits of method and leaves every other enabled method in place. The
            // set is not rescanned, so a method still used by another channel is cleared as well.
            BandCombineMethods &= ~method;
        }
        
        /// <summary>
        /// Determine if this GreyscaleChannelSet is united with a set of
        /// bands.
        /// </summary>
        /// <returns>True if and only if this GreyscaleChannelSet object
        /// is empty, or has not been initialized.</returns>
        public bool IsEmpty()
        {
            // Emptiness is judged by the spectral bands, not by the channels. The bands are
            // adopted from the first channel added, so a set with no channels added yet reports
            // empty.
            if (SpectralBands == null || SpectralBands.Length == 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Test to see whether a GreyscaleChannel contains one band for
        /// every channel in this GreyscaleCollection.
        /// </summary>
        /// <param name="channel">The channel that will be tested
        /// for merging.</param>
        /// <returns>True if and only if the given GreyscaleChannel
        /// object contains one band for every panchromatic or
        /// superspectral channel in the GreyscaleChannel objects in
        /// this channel set. This tests only the panchromatic or super-
        /// spectral bands.</returns>
        public bool BandsMatchChannel(GreyscaleChannel channel)
        {
            // Checking the lengths first lets a band list of a different size fail without the
            // nested name search.
            if (SpectralBands.Length != channel.SpectralBands.Length)
            {
                return false;
            }
            
            foreach (SpectralBand mySpectralBand in SpectralBands)
            {
                bool bandFound = false;
                foreach (SpectralBand spectralBand in channel.SpectralBands)
                {
                    // Bands are matched by BandName alone, and order is ignored, so {A,B} matches
                    // {B,A}.
                    if (mySpectralBand.BandName == spectralBand.BandName)
                    {
                        bandFound = true;
                        break;
                    }
                }
                if (!bandFound)
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Adds a channel to the collection. All of the channels in this
        /// collection must be based on the same spectral bands as this
        /// GreyscaleChannelSet. When this is the first channel added to a
        /// GreyScaleChannel, there is no restriction on the bands on which
        /// the channel being added can be based; however, after the first
        /// channel is inserted, all channels will be required to use
        /// identical bands. This will never be more than one band per
        /// panchromatic or superspectral channel; there is no requirement that a
        /// GreyscaleChannel be based on a hyperspectral band, a method for
        /// specifically rendering amalgamations of hyperspectral bands
        /// always exists.
        /// </summary>
        /// <param name="newChannel">The channel to add to the greyscale
        /// collection.</param>
        public void AddChannel(GreyscaleChannel newChannel)
        {
            // The first channel fixes the band list for the whole set, and it is never compared
            // against anything. Every later channel must match it.
            if (Channels == null || Channels.Length == 0)
            {
                Channels = new GreyscaleChannel[1];
                // The set keeps a reference to the first channel's band array itself, not a copy
                // of it.
                SpectralBands = newChannel.SpectralBands;
            }
            else
            {
                if (!BandsMatchChannel(newChannel))
                {
                    throw new System.ArgumentException("The channel '" + newChannel 
                        + "' is based on a different set of spectral bands than "
                        + "the collection to which an attempt was made to add it.");
                }
                // The backing field is resized because Array.Resize needs a ref to a variable and
                // cannot take the property. Growing the array by one leaves a null last slot,
                // which the assignment below fills.
                System.Array.Resize(ref _Channels, _Channels.Length + 1);
            }
            // Each channel is moved onto this set's cube, whatever cube it carried before.
            newChannel.ParentCube = ParentCube;
            Channels[Channels.Length - 1] = newChannel;
            // The set-level flags are the union of the modes of every channel added. Nothing here
            // ever clears them again.
            AddBandCombineMethod(newChannel.BandCombineMode);
        }
        
        /// <summary>
        /// Returns true if this channel set contains the child channel with
        /// the specified name
        /// </summary>
        /// <param name="channelName">The name of the channel to look for</param>
        /// <returns>True if a channel with the given name is contained by
        /// this set.</returns>
        public bool ContainsChannel(string channelName)
        {
          for (int c = 0; c < _Channels.Length; c++)
          {
            // Null slots are skipped, so a partly filled array does not throw here.
            if (_Channels[c] != null)
            {
              // The name is matched exactly: the comparison is case-sensitive and nothing is
              // trimmed.
              if (_Channels[c].ImageName == channelName)
              {
                return true;
              }
            }
          }
          return false;
        }
        
        /// <summary>
        /// Gets a list of the names of all the channels in this channel
        /// set
        /// </summary>
        /// <returns>An array of strings which are the names of
        /// all the channels contained in this set</returns>
        public string[] GetChannelNames()
        {
          // The contents of this array are never read. It only supplies the string[] type that
          // ArrayList.ToArray needs to produce a typed array.
          string[] DummyArray = new string[2]
          {
            "1",
            "2"
          };
          
          ArrayList channelNames = new ArrayList();
          
          for (int c = 0; c < _Channels.Length; c++)
          {
            if (_Channels[c] != null)
            {
              // Null slots are skipped, so the result can be shorter than Channels.
              channelNames.Add(_Channels[c].ImageName);
            }
          }
          return (string[])channelNames.ToArray(DummyArray.GetType());
        }
        
        /// <summary>
        /// Generates unix-shell-style code that, if run, will execute an
        /// AVISYS script to generate all of the greyscale images related to the
        /// image set as configured by property values in this GreyscaleChannelSet
        /// object.</summary>
        /// <param name="regenerateExistingFiles">Determines whether image
        /// files that already exist will be regenerated and overwritten.</param>
        /// <returns>A unix-shell-style script that, if run, will generate
        /// greyscale images related to the image set</returns>
        public string GetSetCreationScriptCode(bool regenerateExistingFiles)
        {
            StringBuilder sb = new StringBuilder();
            string baseCubeName = "set_base_cube";
            string momentCubeName = "set_moment_cube";
            string temporaryObjectName = "gscs_temp";
            // The counters are reset on every call, so they describe only the script most recently
            // generated.
            _FileCountWillBeWritten = 0;
            _FileCountWillBeSkipped = 0;
            // A single channel writes its own script and reports its own counts; no shared base
            // cube or moment cube is built for it.
            if (Channels.Length == 1)
            {
                /* ONE CHANNEL */
                sb.Append(Channels[0].GetCreationScriptCode(
                    temporaryObjectName, regenerateExistingFiles));
                _FileCountWillBeWritten = Channels[0].FileCountWillBeWritten;
                _FileCountWillBeSkipped = Channels[0].FileCountWillBeSkipped;
            }
            else
            {
                /* NO CHANNELS, OR TWO OR MORE CHANNELS */
                bool baseCubeCreated = false;
                bool momentCubeCreated = false;
                BandCombineMethod NeededBandCombiningMethods = BandCombineMethod.None;
                for (int cCounter = 0; cCounter < Channels.Length; cCounter++)
                {
                    // This first pass throws away the script text. It runs only so that each
                    // channel computes its write counts before any shared cube code is emitted.
                    Channels[cCounter].GetCreationScriptCode("not_used", regenerateExistingFiles);
                    
                    _FileCountWillBeWritten += Channels[cCounter].FileCountWillBeWritten;
                    // Skipped is the number of output formats minus the files to write. For
                    // example, 3 formats with 1 to write adds 2.
                    _FileCountWillBeSkipped += Channels[cCounter].OutputFormats.Length - Channels[cCounter].FileCountWillBeWritten;
                    if (Channels[cCounter].FileCountWillBeWritten > 0)
                    {
                        // Only channels that will actually write something add their mode. This
                        // keeps the moment cube from computing statistics no output needs.
                        NeededBandCombiningMethods |= Channels[cCounter].BandCombineMode;
                    }
                }
                // With no channels at all the loop does nothing, so the writes count stays 0 and
                // only this note is emitted.
                if (_FileCountWillBeWritten == 0)
                {
                    sb.Append("# All output files related to this set already exist, " +
                        "and the option to overwrite existing files is not enabled.");
                    sb.Append(Environment.NewLine);
                }
                else
                {
                    // The counts are zeroed again because the second pass below re-adds every
                    // channel. Without this reset, every count would be doubled.
                    _FileCountWillBeWritten = 0;
                    _FileCountWillBeSkipped = 0;
                    for (int cCounter = 0; cCounter < Channels.Length; cCounter++)
                    {
                        // A channel whose custom mode has non-empty script code builds and frees
                        // its own objects, and the shared base cube is never used for it.
                        if ((Channels[cCounter].BandCombineMode & BandCombineMethod.Custom)
                            == BandCombineMethod.Custom
                            && Channels[cCounter].CustomBandCombinationScriptCode != "")
                        {
                            sb.Append(Channels[cCounter].GetCreationScriptCode(
                            temporaryObjectName, regenerateExistingFiles));
                            sb.Append(Channels[cCounter].GetBandObjectDeallocationCode());
                        }
                        else
                        {
                            // The shared base cube and the moment cube are emitted once, through
                            // the first channel that uses them. Every later channel reuses them
                            // by name.
                            if (!baseCubeCreated)
                            {
                                sb.Append(Channels[cCounter].GetBandCubeScriptCode(baseCubeName));
                                baseCubeCreated = true;
                                // The check uses the set-wide methods, while the moment cube
                                // itself is built only for NeededBandCombiningMethods.
                                if (GreyscaleChannel.RequiresMomentCubeCreation(BandCombineMethods))
                                {
                                    sb.Append(
                                        Channels[cCounter].GetMomentCubeScriptCode(
                                            momentCubeName,
                                            baseCubeName,
                                            NeededBandCombiningMethods, 
                                            MomentCubeWindowSize,
                                            InputTransformations,
                                            OutputTransformations
                                        )
                                    );
                                    momentCubeCreated = true;
                                }
                            }
                            // The full set-wide methods and cube names are passed so that each
                            // channel renders against the shared cubes.
                            sb.Append(Channels[cCounter].GetMultiFileCreationScriptCode(
                                temporaryObjectName, regenerateExistingFiles, false,
                                baseCubeName, BandCombineMethods, false,
                                momentCubeName, MomentCubeWindowSize,
                                InputTransformations, OutputTransformations
                            ));
                            // The shared objects are freed only after the last channel, because
                            // every earlier channel still reads them.
                            if (cCounter == Channels.Length - 1)
                            {
                                sb.Append(OutputImage.GetDeallocationScriptCode(baseCubeName));
                                // The moment cube is freed only if this call created it, so the
                                // script never frees an object it never allocated.
                                if (momentCubeCreated)
                                {
                                    sb.Append(OutputImage.GetDeallocationScriptCode(momentCubeName));
                                }
                                sb.Append(Channels[cCounter].GetBandObjectDeallocationCode());
                            }
                        }
                        
                        // The counts are taken after the channel's script is generated, because
                        // generating it is what sets those counts.
                        _FileCountWillBeWritten += Channels[cCounter].FileCountWillBeWritten;
                        _FileCountWillBeSkipped += Channels[cCounter].OutputFormats.Length - Channels[cCounter].FileCountWillBeWritten;
                    }

                }
            }
            sb.Append("# Done creating variations of this set.");
            sb.Append(Environment.NewLine);
            // Every script, even one holding only comments, passes through the cube's global
            // post-processing.
            return OutputImage.ExecuteGlobalScriptPostProcessing(ParentCube, sb.ToString());
        }

        /// <summary>
        /// This compares the whole mode for equality, unlike UsesBandCombineMethod. A channel whose
        /// mode combines several flags does not match a single one of them.
        /// </summary>
        public bool ContainsChannelWithBandCombineMethod(BandCombineMethod method)
        {
            foreach (GreyscaleChannel channel in Channels)
            {
                if (channel.BandCombineMode == method)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This returns the first channel whose mode equals method exactly, using the same equality
        /// test as above.
        /// </summary>
        public GreyscaleChannel GetChannelByBandCombineMethod(BandCombineMethod method)
        {
            foreach (GreyscaleChannel channel in Channels)
            {
                if (channel.BandCombineMode == method)
                {
                    return channel;
                }
            }
            // A plain Exception is thrown when nothing matches, so call
            // ContainsChannelWithBandCombineMethod first to avoid it.
            throw new System.Exception("Could not find a channel in the set with the BandCombineMethod '" + method.ToString() + "'.");
        }
    }
}
