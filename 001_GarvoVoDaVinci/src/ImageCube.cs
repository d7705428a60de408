using System;
using System.Collections;

namespace GarvoVo.DaVinci
{
	/// <remarks>
	/// Central abstract data structure containing the metadata for all
	/// multi-spectral channels, permutations of channels, and derived images.
	/// </remarks>
	public class ImageCube
	{
		protected Hashtable _SpectralBands;
		protected Hashtable _GreyscaleChannels;
		
		protected GreyscaleChannelSet[] _GreyscaleChannelSets;
		protected GreyscaleChannelSet[] _StatisticalCubeSets;
		protected ThreeChannelImage[] _ThreeChannelImages;
		protected LumaColourImage[] _TintedChannels;
		protected ColourGradientImage[] _ColourGradientImages;
		protected LumaColourImage[] _LumaColourImages;
		protected DCSImage[] _DCSImages;
		
		protected CalculatedChannelSet[] _CalculatedChannels;
		
		protected string _BaseInputDirectory;
		protected string _BaseOutputDirectory;
		protected TMSBInputConfiguration _AbstractInputConfig;
		protected TMSBInputConfiguration _InputConfig;
		protected TMSBColourConfiguration _ColourConfig;
		protected TMSBProcessingConfiguration _ProcessingConfig;
		protected TMSBOutputConfiguration _OutputConfig;
		protected TMSBEngine _ParentEngine;

		protected TransformationProfileCollection _TransformationProfiles;
		
		public GreyscaleChannelSet[] GreyscaleChannelSets
		{
			get {
				return(this._GreyscaleChannelSets);
			}
			
			set {
				this._GreyscaleChannelSets = value;
			}
		}
		
		public GreyscaleChannelSet[] StatisticalCubeSets
		{
			get {
				return(this._StatisticalCubeSets);
			}
			
			set {
				this._StatisticalCubeSets = value;
			}
		}
		
		public ThreeChannelImage[] ThreeChannelImages
		{
			get {
				return(this._ThreeChannelImages);
			}
			
			set {
				this._ThreeChannelImages = value;
			}
		}
		
		public LumaColourImage[] TintedChannels
		{
			get {
				return(this._TintedChannels);
			}
			
			set {
				this._TintedChannels = value;
			}
		}
		
		public ColourGradientImage[] ColourGradientImages
		{
			get {
				return(this._ColourGradientImages);
			}
			
			set {
				this._ColourGradientImages = value;
			}
		}
		
		public LumaColourImage[] LumaColourImages
		{
			get {
				return(this._LumaColourImages);
			}
			
			set {
				this._LumaColourImages = value;
			}
		}

		public DCSImage[] DCSImages
		{
			get {
				return(this._DCSImages);
			}
			
			set {
				this._DCSImages = value;
			}
		}

		public TMSBInputConfiguration AbstractInputConfig
		{
			get {
				return(this._AbstractInputConfig);
			}
			
			set {
				this._AbstractInputConfig = value;
				SetInputConfiguration();
			}
		}
		
		public TMSBInputConfiguration InputConfig
		{
			get {
				return(this._InputConfig);
			}
		}
		
		public TMSBColourConfiguration ColourConfig
		{
			get {
				return(this._ColourConfig);
			}
			
			set {
				this._ColourConfig = value;
			}
		}
		
		public TMSBProcessingConfiguration ProcessingConfig
		{
			get {
				return(this._ProcessingConfig);
			}
			
			set {
				this._ProcessingConfig = value;
			}
		}
		
		public TMSBOutputConfiguration OutputConfig
		{
			get {
				return(this._OutputConfig);
			}
			
			set {
				this._OutputConfig = value;
			}
		}

		public string BaseOutputDirectory
		{
			get {
				return(this._BaseOutputDirectory);
			}
		}

		public TransformationProfileCollection TransformationProfiles
		{
			get {
				return(this._TransformationProfiles);
			}
			
			set {
				this._TransformationProfiles = value;
			}
		}
		
		/// <summary>
		/// Constructs a default image cube.
		/// <!--Default constructor-->
		/// </summary>
		public ImageCube(TMSBEngine parentEngine)
		{
			this._ParentEngine = parentEngine;
			this._SpectralBands = new Hashtable();
			this._GreyscaleChannels = new Hashtable();
			this._GreyscaleChannelSets = new GreyscaleChannelSet[0];
			this._StatisticalCubeSets = new GreyscaleChannelSet[0];
			this._ThreeChannelImages = new ThreeChannelImage[0];
			this._LumaColourImages = new LumaColourImage[0];
			this._TintedChannels = new LumaColourImage[0];
			this._ColourGradientImages = new ColourGradientImage[0];
			this._DCSImages = new DCSImage[0];
			this._BaseInputDirectory = "";
			this._BaseOutputDirectory = "";
			this._InputConfig = new TMSBInputConfiguration();
			this.ColourConfig = new TMSBColourConfiguration();
			this._ProcessingConfig = new TMSBProcessingConfiguration();
			this._OutputConfig = new TMSBOutputConfiguration();
			this._CalculatedChannels = new CalculatedChannelSet[0];
			this.TransformationProfiles = new TransformationProfileCollection();
		}

		/// <summary>
		/// Constructs an image cube from the specified configuration objects.
		/// <!--Fully parameterised constructor-->
		/// </summary>
		/// <param name="baseInputDirectory">
		/// The directory in which the source channel data and header files are
		/// located.
		/// </param>
		/// <param name="baseOutputDirectory">
		/// The directory in which to place the output images.
		/// </param>
		/// <param name="transformConfig">
		/// Contains transformation configurations used by the images in this
		/// cube.
		/// </param>
		/// <param name="inputConfig">
		/// A TMSBInputConfiguration instance containing the configuration for
		/// spectral bands.
		/// </param>
		/// <param name="colourConfig">
		/// A TMSBColourConfiguration instance containing the configuration
		/// information for tint mapping, colourmap mapping, tinting colours,
		/// and colour maps.
		/// </param>
		/// <param name="processingConfig">
		/// A TMSBProcessingConfiguration instance containing the configuration
		/// information used to produce different permutations of channels.
		/// </param>
		/// <param name="outputConfig">
		/// A TMSBOutputConfiguration containing the configuration information
		/// used to output images in various file formats.
		/// </param>
		public ImageCube(
			TMSBEngine parentEngine,
			string baseInputDirectory,
			string baseOutputDirectory,
			TransformationProfileCollection transformConfig,
			TMSBInputConfiguration inputConfig,
			TMSBColourConfiguration colourConfig,
			TMSBProcessingConfiguration processingConfig,
			TMSBOutputConfiguration outputConfig
			) : this(parentEngine)
		{
			this._BaseInputDirectory = baseInputDirectory;
			this._BaseOutputDirectory = baseOutputDirectory;
			this.TransformationProfiles = transformConfig;
			// Setting AbstractInputConfig resolves paths against the base input directory and adds
			// its bands, so the directory must already be set.
			this.AbstractInputConfig = inputConfig;
			this.ColourConfig = colourConfig;
			this.ProcessingConfig = processingConfig;
			this.OutputConfig = outputConfig;
		}

		protected ImageCube(
			string tempDirectory,
			TransformationProfileCollection transformConfig,
			TMSBInputConfiguration inputConfig,
			TMSBColourConfiguration colourConfig,
			TMSBProcessingConfiguration processingConfig,
			TMSBOutputConfiguration outputConfig
			) : this((TMSBEngine) null)
		{
			this._BaseInputDirectory = tempDirectory;
			this._BaseOutputDirectory = tempDirectory;
			this.TransformationProfiles = transformConfig;
			// The temporary cube takes the input configuration as given, without resolving paths,
			// and adds its bands directly.
			this._InputConfig = inputConfig;
			this.ColourConfig = colourConfig;
			this.ProcessingConfig = processingConfig;
			this.OutputConfig = outputConfig;

			this.AddBandsFromInputConfig();
		}

		public static ImageCube GetTemporaryCube(
			string tempDirectory,
			TransformationProfileCollection transformConfig,
			TMSBInputConfiguration inputConfig,
			TMSBColourConfiguration colourConfig,
			TMSBProcessingConfiguration processingConfig,
			TMSBOutputConfiguration outputConfig
			)
		{
			return(new ImageCube(
				tempDirectory,
				transformConfig,
				inputConfig,
				colourConfig,
				processingConfig,
				outputConfig));
		}

		~ImageCube()
		{
			// Only clears the engine reference; no other cleanup happens here.
			this._ParentEngine = null;
		}

		public void AddGreyscaleChannelSet(GreyscaleChannelSet newSet)
		{
			// Grows the array by one on every add, so adding n sets copies the array n times; the
			// new set always goes in the last slot.
			Array.Resize(ref this._GreyscaleChannelSets, this._GreyscaleChannelSets.Length+1);
			this.GreyscaleChannelSets[this.GreyscaleChannelSets.Length-1] = newSet;
		}
		
		/// <summary>
		/// Processes the supplied input configuration's relative directory
		/// names into absolute directory names and adds the spectral bands
		/// contained in it.
		/// </summary>
		protected void SetInputConfiguration()
		{
			// The input directory must be set before this runs; the parameterised constructor
			// assigns it before AbstractInputConfig for this reason.
			this._InputConfig = TMSBInputConfiguration.CreateActualizedInputConfig(this._AbstractInputConfig, this._BaseInputDirectory);
			this.AddBandsFromInputConfig();
		}
		
		/// <summary>
		/// Adds the spectral bands defined in the input configuration.
		/// </summary>
		protected void AddBandsFromInputConfig()
		{
			foreach(SpectralBand newBand in this.InputConfig.SpectralBands)
			{
				this.AddSpectralBand(newBand);
			}
		}
		
		/// <summary>
		/// Generates all channels specified in the GetChannelPermutations
		/// method.
		/// </summary>
		public void GenerateChannels()
		{
			this.CreateDebugMessage("Generating channels.");
			GreyscaleChannel[] greyscaleChannels = this.GetChannelPermutations();
			
			// add them all to the greyscale hashtable
			foreach(GreyscaleChannel newChannel in greyscaleChannels)
			{
				this.AddGreyscaleChannel(newChannel);
			}
			this.CreateDebugMessage("Done generating channels.");
		}
		
		/// <summary>
		/// Generates all permutations specified in the
		/// GetThreeChannelImages method.
		/// </summary>
		public void GeneratePermutations()
		{
			this.CreateDebugMessage("Generating permutations.");
			
			// put the GreyscaleChannels in an array that's been sorted
			// based on its IComparer implementation
			GreyscaleChannel[] greyscaleChannels = this.GetSortedGreyscaleChannels();
			
			// now get the three channel image combinations that we need
			// to get true-colour equivalents
			if(!this.ProcessingConfig.GenerateThreeChannelImages)
			{
				this.CreateDebugMessage("The GenerateThreeChannelImages option is disabled. Skipping creation of any three-channel images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateThreeChannelImages option is enabled.");
				this._ThreeChannelImages = this.GetThreeChannelImages(greyscaleChannels);
			}
			
			// generate tinted greyscale images
			if(!this.ProcessingConfig.GenerateTintedImages)
			{
				this.CreateDebugMessage("The GenerateTintedImages option is disabled. Skipping creation of any tinted images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateTintedImages option is enabled.");
				this._TintedChannels = this.GetTintedChannels(greyscaleChannels);
			}
			
			// generate gradient-mapped greyscale images
			if(!this.ProcessingConfig.GenerateGradientImages)
			{
				this.CreateDebugMessage("The GenerateGradientImages option is disabled. Skipping creation of any tinted images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateGradientImages option is enabled.");
				this.ColourGradientImages = this.GetColourGradientImages();
			}
			
			// generate DCS Images
			if(!this.ProcessingConfig.GenerateDCSImages)
			{
				this.CreateDebugMessage("The GenerateDCSImages option is disabled. Skipping creation of any DCS images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateDCSImages option is enabled.");
				// With DCS enabled but no source kind selected, the DCS array stays as it was,
				// empty from the constructor unless set elsewhere.
				if(this.ProcessingConfig.GenerateDCSImagesFromCombinedChannels || this.ProcessingConfig.GenerateDCSImagesFromIndividualChannels || this.ProcessingConfig.GenerateDCSImagesFromCustomThreeChannelImages)
				{
					this._DCSImages = this.GetDCSImages();
				}
			}
			
			// generate LumaColourImages
			if(!this.ProcessingConfig.GenerateDCSEnhancedContrast && !this.ProcessingConfig.GenerateLumaColourImages)
			{
				this.CreateDebugMessage("The GenerateLumaColourImages option is disabled. Skipping creation of any Luma/Colour images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateLumaColourImages option is enabled.");
				this._LumaColourImages = this.GetLumaColourImages();
			}

			this.CreateDebugMessage("Done generating permutations.");
		}
		
		/// <summary>
		/// Adds a SpectralBand to the current ImageCube.
		/// </summary>
		/// <param name="newBand">
		/// The SpectralBand to be added to the channel index.
		/// </param>
		public void AddSpectralBand (SpectralBand newBand)
		{
			// Band names are unique keys; a duplicate throws instead of replacing, so adding the
			// same input configuration twice fails.
			if(this._SpectralBands.Contains(newBand.BandName))
			{
				throw new ArgumentException("The image cube already contains a band named '" + newBand.BandName + "'.");
			}
			else
			{
				this._SpectralBands.Add(newBand.BandName, newBand);
			}
		}
		
		/// <summary>
		/// Gets the SpectralBand object with the specified bandName
		/// from the image cube.
		/// </summary>
		/// <param name="bandName">
		/// The name of the input band, which must have already
		/// been added to the cube.
		/// </param>
		/// <returns>
		/// The SpectralBand object with the specified bandName
		/// if it exists in the cube.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// Thrown if the specified band name does does not exist in the cube.
		/// </exception>
		public SpectralBand GetSpectralBand(string bandName)
		{
			if(!this._SpectralBands.Contains(bandName))
			{
				throw new ArgumentException("The image cube does not contain a band named '" + bandName + "'.");
			}
			return((SpectralBand) this._SpectralBands[bandName]);
		}
		 
		
		/// <summary>
		/// Returns a boolean indicating whether the cube contains
		/// the specified band name.
		/// </summary>
		/// <param name="bandName">
		/// The name of the SpectralBand to search for.
		/// </param>
		/// <returns>
		/// True if the cube contains the band, and false otherwise.
		/// </returns>
		public bool ContainsBand(string bandName)
		{
			return(this._SpectralBands.Contains(bandName));
		}
		
		/// <summary>
		/// Retrieves the names of the input bands in the cube,
		/// sorted in a numerical manner.
		/// </summary>
		/// <returns>
		/// A string[] containing the names of the input
		/// bands in the cube, sorted in a numerical manner.
		/// </returns>
		public string[] GetBandNames()
		{
			SpectralBand[] sortedBandsArray = GetSortedBands();
			string[] bandNames = new string[sortedBandsArray.Length];
			for(int cc = 0; cc < sortedBandsArray.Length; cc++)
			{
				SpectralBand newBand = sortedBandsArray[cc];
				bandNames[cc] = newBand.BandName;
			}
			return(bandNames);
		}
		
		/// <summary>
		/// Retrieves an array of all input bands in the cube,
		/// sorted in a numerical manner.
		/// </summary>
		/// <returns>
		/// A SpectralBand[] containing the bands in the cube,
		/// sorted in a numerical manner.
		/// </returns>
		public SpectralBand[] GetSortedBands()
		{
			ArrayList sortedList = new ArrayList();
			foreach(string bandName in this._SpectralBands.Keys)
			{
				sortedList.Add(GetSpectralBand(bandName));
			}
			// Ordering comes from the IComparable implementation on the band objects.
			sortedList.Sort();
			SpectralBand protoSpectralBand = new SpectralBand("proto");
			Type protoType = protoSpectralBand.GetType();
			return((SpectralBand[]) sortedList.ToArray(protoType));
		}
		
		/// <summary>
		/// Gets all possible permutations of calculated channels based on
		/// the specified combination method; channels which have already been
		/// calculated once will not be recalculated (i.e., all channels returned
		/// in the result array will have two referenced channels.
		/// </summary>
		/// <param name="existingChannels">
		/// The starting array of channels for recombination.
		/// </param>
		/// <param name="combineConfig">
		/// The type of recombination that this instance should use.
		/// </param>
		/// <param name="currentRecursionDepth">
		/// The current level of recursion through the image. The caller
		/// should supply a value of 1 for this parameter.
		/// </param>
		public GreyscaleChannel[] GetCalculatedChannelPermutations(GreyscaleChannel[] existingChannels, CalculatedChannelCombinationConfig combineConfig, int currentRecursionDepth)
		{
			// stores the calculated channels as they're created
			ArrayList calcdChannels = new ArrayList();
			ArrayList allNamesList = new ArrayList();
			
			// number of channels in the source image.
			int numChannels = existingChannels.Length;
			
			// put all existing channels in the array list
			foreach(GreyscaleChannel c in existingChannels)
			{
				calcdChannels.Add(c);
				allNamesList.Add(c.ImageName);
			}
			
			// Only pairs with c1 before c2 are visited, so the reciprocal order is produced only
			// when GenerateReciprocal is set.
			for(int c1cc = 0; c1cc < existingChannels.Length-1; c1cc++)
			{
				GreyscaleChannel channel1 = existingChannels[c1cc];
				for(int c2cc = c1cc+1; c2cc < existingChannels.Length; c2cc++)
				{
					GreyscaleChannel channel2 = existingChannels[c2cc];
					if(channel1.ImageName != channel2.ImageName)
					{
						if(channel1.HasMutuallyExclusiveBands(channel2))
						{
							this.CreateDebugMessage("Channel '" + channel1.ImageName + "' is based on one or more bands which are mutually exclusive with one or more bands in channel '" + channel2.ImageName + "'. They will not be combined in this calculated permutation.");
						}
						else
						{
							this.AddPermutationIfNew(ref calcdChannels, ref allNamesList, channel1, channel2, combineConfig);
							if(combineConfig.GenerateReciprocal)
							{
								this.AddPermutationIfNew(ref calcdChannels, ref allNamesList, channel2, channel1, combineConfig);
							}
						}
					}
				}
			}
			
			// now check the size of calcdChannels to compare it against the size
			// of the initial image
			int calculatedAmount = calcdChannels.Count;
			GreyscaleChannel protoGC = new GreyscaleChannel(this, 1, BandCombineMethod.Average);
			
			// Recursion stops when a pass added nothing new (count unchanged) or the configured
			// depth is reached. With MaxRecursionDepth 1 only pairs of the starting channels are
			// produced; each deeper level may pair previously calculated channels with others.
			if(numChannels == calculatedAmount || currentRecursionDepth >= combineConfig.MaxRecursionDepth)
			{
				return((GreyscaleChannel[]) calcdChannels.ToArray(protoGC.GetType()));
			}
			
			return(this.GetCalculatedChannelPermutations((GreyscaleChannel[]) calcdChannels.ToArray(protoGC.GetType()), combineConfig, currentRecursionDepth+1));
		}
		
		protected void AddPermutationIfNew(ref ArrayList updatedList, ref ArrayList nameList, GreyscaleChannel c1, GreyscaleChannel c2, CalculatedChannelCombinationConfig combineConfig)
		{
			string calculatedChannelName = combineConfig.GetCalculatedPermutationName(c1.ImageName, c2.ImageName);
			
			// The name from the combination config is the identity of a calculated channel: two
			// pairs producing the same name are treated as duplicates, and the first one wins.
			if(nameList.Contains(calculatedChannelName))
			{
				this.CreateDebugMessage("Calculated Permutation '" + calculatedChannelName + "' already exists and will not be added again.");
			}
			else
			{
				this.CreateDebugMessage("Calculated Permutation '" + calculatedChannelName + "' does not exist yet and will be added.");
				// Calculated channels reference exactly two channels, which GetChannelPermutations
				// relies on to pick out the newly created entries from the returned array.
				GreyscaleChannel newChannel = new GreyscaleChannel(this);
				newChannel.AddReferencedChannel(c1);
				newChannel.AddReferencedChannel(c2);
				newChannel.UserDefinedName = calculatedChannelName;
				newChannel.BandCombineMode = BandCombineMethod.Custom;
				newChannel.CustomBandCombinationScriptCode = combineConfig.GetCalculatedPermutationScriptCode(c1.ImageName, c2.ImageName);
				newChannel.InputTransformations = combineConfig.InputTransformations;
				newChannel.OutputTransformations = combineConfig.OutputTransformations;
				newChannel.UseAsThreeChannelChannel = combineConfig.UseAsStandardThreeChannelChannel;
				newChannel.UseAsLuminanceChannel = combineConfig.UseAsLuminanceChannel;
				newChannel.ParentCube = this;
				newChannel.OutputFormats = this.OutputConfig.OutputFormats;
				newChannel.CustomDescription = CalculatedChannelCombinationConfig.GetCalculatedChannelCombinationMethodName(combineConfig.CombineMethod);
				updatedList.Add(newChannel);
				nameList.Add(calculatedChannelName);
			}
		}
		
		/// <summary>
		/// Gets and returns all permutations of SpectralBands in the current ImageCube.
		/// </summary>
		/// <returns>
		/// An array of GreyscaleChannel objects containing each permutation of spectral
		/// bands.
		/// </returns>
		public GreyscaleChannel[] GetChannelPermutations()
		{
			SpectralBand[] sortedBands = this.GetSortedBands();
			SpectralBand protoType = new SpectralBand("prototype");
			ArrayList greyscaleChannels = new ArrayList();
			GreyscaleChannel protoGC = new GreyscaleChannel(this, 1, BandCombineMethod.Average);
			
			// create statistical channels
			if(!this.ProcessingConfig.GenerateStatisticalChannels)
			{
				this.CreateDebugMessage("The GenerateStatisticalChannels option is disabled. Skipping creation of any statistical greyscale channels.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateStatisticalChannels option is enabled.");
				if(this.ProcessingConfig.StatisticalGreyscaleCubeConfigurations.Length > 0)
				{
					// The statistical set array is sized once for all configurations; each set is
					// also added to the general set list so name lookups find its channels.
					this._StatisticalCubeSets = new GreyscaleChannelSet[this.ProcessingConfig.StatisticalGreyscaleCubeConfigurations.Length];
					for(int cc = 0; cc < this.ProcessingConfig.StatisticalGreyscaleCubeConfigurations.Length; cc++)
					{
						StatisticalCubeConfig cubeConfig = this.ProcessingConfig.StatisticalGreyscaleCubeConfigurations[cc];
						
						GreyscaleChannelSet newSet = new GreyscaleChannelSet(this);
						newSet.ChannelSetName = cubeConfig.CubeName + " Statistical Greyscale Channels";
						newSet.MomentCubeWindowSize = cubeConfig.WindowSize;
						newSet.UseAsThreeChannelChannels = cubeConfig.UseAsThreeChannelChannels;
						foreach(CombinedBandConfig methodConfig in cubeConfig.CombinedBandConfigurations)
						{
							// Statistical channels span every band; UsesAllSpectralBands is what
							// later lets luma/colour filtering recognise them as statistical.
							GreyscaleChannel newChannel = new GreyscaleChannel(this, sortedBands.Length, methodConfig.BandCombineMode);
							newChannel.UserDefinedName = cubeConfig.CubeName + GreyscaleChannel.GetBandCombineModeNameSuffix(methodConfig.BandCombineMode);
							newChannel.SpectralBands = sortedBands;
							newChannel.UsesAllSpectralBands = true;
							newChannel.OutputFormats = this.OutputConfig.OutputFormats;
							newChannel.OutputTransformations = methodConfig.OutputTransformations;
							newChannel.UseAsLuminanceChannel = methodConfig.UseAsLuminanceChannel;
							newSet.AddChannel(newChannel);
							greyscaleChannels.Add(newChannel);
						}
						this.AddGreyscaleChannelSet(newSet);
						this._StatisticalCubeSets[cc] = newSet;
					}
				}
			}
			
			// create all bands from '1' to 'total-number-of-bands' simultaneously
			// create all bands from '2' to 'total-number-of-bands' simultaneously
			// etc.
			// outer for loop sets:
			// 1   starting channel
			// 2   starting channel
			// 3   starting channel
			//
			// inner while loop sets:
			// 0 1 1 1 1 1 1
			// 0 0 1 1 1 1 1	|	bandsFlagList
			// 0 0 0 1 1 1 1	|	the inner while loop starts at (i=outer loop value) - 1
			// 0 0 0 0 1 1 1 |	and ends when the value at the first array position is 0
			// 0 0 0 0 0 1 1		(the 0 first positions are decremented from image processing)
			// 0 0 0 0 0 0 1
			// 0 0 0 0 0 0 0
			
			this.CreateDebugMessage("Generating spectral band permutations.");
			// Enumerates every contiguous-suffix band subset: for each start index, the flag list
			// holds bands start..end and IncrementFlags steps through their on/off combinations
			// until the first flag clears. Single-band subsets become plain channels; larger ones
			// get one channel per configured combination method.
			for(int outerCount = 0; outerCount < sortedBands.Length; outerCount++)
			{
				SpectralBandFlagList bandsFlagList = new SpectralBandFlagList();
				for(int initFlag = outerCount; initFlag < sortedBands.Length; initFlag++)
				{
					// bandsFlagList is a permutation of which bands (for the value of
					// the current outer loop
					bandsFlagList.AddBand(sortedBands[initFlag]);
				}
				
				// The loop ends when the flag of the first band in the list is false, so every
				// emitted subset includes the starting band of this outer pass; this is what keeps
				// subsets from being produced twice across passes.
				while(bandsFlagList.GetBand(0).Flag)
				{
					ArrayList currentBands = new ArrayList();
					bool shouldCombineBands = false;
					
					// cycle for each band flag.
					// for each true flag, add the corresponding band to a new ArrayList
					// (creation of the ArrayList was moved from outer loop, it was reducing
					// performance for 30 band images)
					for(int flagCC = 0; flagCC < bandsFlagList.GetLength(); flagCC++)
					{
						SpectralBandWithFlag currentBandWithFlag = bandsFlagList.GetBand(flagCC);
						if(currentBandWithFlag.Flag)
						{
							// this is a band that should be used.
							currentBands.Add(currentBandWithFlag.Band);
						}
					}
					
					SpectralBand[] trueBands = (SpectralBand[]) currentBands.ToArray(protoType.GetType());
					GreyscaleChannelSet newSet = new GreyscaleChannelSet(this);
					if(currentBands.Count == 1)
					{
						GreyscaleChannel newChannel = new GreyscaleChannel(this, trueBands, BandCombineMethod.Average);
						newChannel.OutputFormats = this.OutputConfig.OutputFormats;
						newChannel.UseAsLuminanceChannel = trueBands[0].UseAsLumaChannel;
						greyscaleChannels.Add(newChannel);
						newSet.AddChannel(newChannel);
					}
					else
					{
						// Luminance combination is only allowed for exactly the configured red,
						// green and blue bands in that order; order matters because trueBands
						// follows sorted band order.
						if(currentBands.Count == 3 && trueBands[0].BandName == this.InputConfig.RedBandName && trueBands[1].BandName == this.InputConfig.GreenBandName && trueBands[2].BandName == this.InputConfig.BlueBandName)
						{
							shouldCombineBands = true;
						}
						
						foreach(CombinedBandConfig methodConfig in this.ProcessingConfig.ChannelCombinationMethods)						
						{
							// Non-luminance methods are always used; the Luminance method is used
							// only for the red/green/blue triple detected above.
							if(shouldCombineBands || (!shouldCombineBands && methodConfig.BandCombineMode != BandCombineMethod.Luminance))
							{
								GreyscaleChannel newChannel = new GreyscaleChannel(this, trueBands.Length, methodConfig.BandCombineMode);
								newChannel.SpectralBands = trueBands;
								newChannel.UsesAllSpectralBands = false;
								newChannel.OutputFormats = this.OutputConfig.OutputFormats;
								newChannel.OutputTransformations = methodConfig.OutputTransformations;
								newChannel.UseAsLuminanceChannel = methodConfig.UseAsLuminanceChannel;
								newSet.AddChannel(newChannel);
								greyscaleChannels.Add(newChannel);
							}
						}
					}
					// A set is registered only when it has channels, so a band subset for which
					// every method was filtered out leaves no empty set behind.
					if(newSet.Channels.Length > 0)
					{
						this.AddGreyscaleChannelSet(newSet);
					}
					
					bandsFlagList.IncrementFlags();
				}
			}
			
			this.CreateDebugMessage("Done generating spectral band permutations.");
			
			// calculate normalised difference values if they are enabled:
			if(!this.ProcessingConfig.GenerateCalculatedChannels)
			{
				this.CreateDebugMessage("The GenerateCalculatedChannels option is disabled. Skipping creation of any calculated greyscale channels.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateCalculatedChannels option is enabled.");
				this._CalculatedChannels = new CalculatedChannelSet[this.ProcessingConfig.CalculatedChannelConfigurations.Length];
				for(int configCC = 0; configCC < this.ProcessingConfig.CalculatedChannelConfigurations.Length; configCC++)
				{
					this._CalculatedChannels[configCC] = new CalculatedChannelSet();
					this._CalculatedChannels[configCC].Config = this.ProcessingConfig.CalculatedChannelConfigurations[configCC];
				}
				if(this._CalculatedChannels.Length > 0)
				{
					for(int configCC = 0; configCC < this._CalculatedChannels.Length; configCC++)
					{
						// Recomputed per configuration, but greyscaleChannels grows inside this
						// loop only with two-reference channels; single-band channels never change
						// here, so every configuration starts from the same single-band channels.
						ArrayList singleBandChannels = new ArrayList();
						foreach(GreyscaleChannel chan in greyscaleChannels)
						{
							if(chan.SpectralBands.Length == 1)
							{
								singleBandChannels.Add(chan);
							}
						}
						GreyscaleChannel[] startingChannels = (GreyscaleChannel[]) singleBandChannels.ToArray(protoGC.GetType());
						this._CalculatedChannels[configCC].Channels = this.GetCalculatedChannelPermutations(startingChannels, this._CalculatedChannels[configCC].Config, 1);
						foreach(GreyscaleChannel chan in this._CalculatedChannels[configCC].Channels)
						{
							// The returned array also contains the starting channels, which are
							// already registered; only entries referencing two channels are new
							// and must be added.
							if(chan.ReferencedChannels.Length == 2)
							{
								GreyscaleChannelSet newSet = new GreyscaleChannelSet(this);
								newSet.AddChannel(chan);
								greyscaleChannels.Add(chan);
								this.AddGreyscaleChannelSet(newSet);
							}
						}
					}
				}
			}

			// add in any custom GreyscaleChannels:
			if(!this.ProcessingConfig.GenerateCustomChannels)
			{
				this.CreateDebugMessage("The GenerateCustomChannels option is disabled. Skipping creation of any custom-defined greyscale channels.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateCustomChannels option is enabled.");
				foreach(CustomGreyscaleChannelConfig config in this.ProcessingConfig.CustomGreyscaleChannelConfigurations)
				{
					try
					{
						// instantiate and configure the current channel object
						GreyscaleChannel sourceChannel = new GreyscaleChannel(this);
						// For types other than the two handled cases, the blank channel created
						// above is used as is, with only the common settings below applied.
						switch(config.ChannelType)
						{
							case CustomGreyscaleChannelType.BandCategory:
								sourceChannel = new GreyscaleChannel(this, this.InputConfig.GetBandsByCategory(config.Category), config.BandCombineMode);
								break;
							case CustomGreyscaleChannelType.CustomScriptCode:
								sourceChannel.CustomBandCombinationScriptCode = config.CustomScriptCode;
								sourceChannel.BandCombineMode = BandCombineMethod.Custom;
								break;
						}
						sourceChannel.UserDefinedName = config.ChannelName;
						sourceChannel.UseAsLuminanceChannel = config.UseAsLuminanceChannel;
						sourceChannel.UseAsThreeChannelChannel = config.UseAsThreeChannelChannel;
						sourceChannel.InputTransformations = config.InputTransformations;
						sourceChannel.OutputTransformations = config.OutputTransformations;
						sourceChannel.OutputFormats = this.OutputConfig.OutputFormats;
						sourceChannel.ParentCube = this;
						sourceChannel.IsCustomImage = true;
						
						// if its prerequisites are missing, this will not be added
						if(sourceChannel.PrerequisitesExist())
						{
							GreyscaleChannelSet newSet = new GreyscaleChannelSet(this);
							greyscaleChannels.Add(sourceChannel);
							newSet.AddChannel(sourceChannel);
							this.AddGreyscaleChannelSet(newSet);
						}
						else
						{
							this.CreateDebugMessage("One or more of the prerequisites for the custom channel '" + sourceChannel.ImageName + "' is missing from the input data. This channel and any images which depend on it will not be created.");
						}
					}
					catch(Exception ex)
					{
						this.CreateDebugMessage("Error instantiating the custom greyscale channel '" + config.ChannelName + "': '" + ex.Message + "'.");
					}
				}
			}
			
			return((GreyscaleChannel[]) greyscaleChannels.ToArray(protoGC.GetType()));
		}
		
		/// <summary>
		/// Gets the minimum band number based on spectral bands
		/// stored in the image cube.
		/// </summary>
		public int GetMinimumBandNumber()
		{
			// Throws if the cube has no bands, because element 0 does not exist.
			ArrayList sortedNumbers = GetBandNumbers();
			return((int) sortedNumbers[0]);
		}
		
		/// <summary>
		/// Gets the maximum band number based on spectral bands
		/// stored in the image cube.
		/// </summary>
		public int GetMaximumBandNumber()
		{
			ArrayList sortedNumbers = GetBandNumbers();
			// Like the minimum, this fails on an empty cube, since Count-1 is -1.
			return((int) sortedNumbers[sortedNumbers.Count-1]);
		}

		protected ArrayList GetBandNumbers()
		{
			ArrayList sortedNumbers = new ArrayList(this._SpectralBands.Count);
			
			foreach(SpectralBand currentBand in this._SpectralBands.Values)
			{
				sortedNumbers.Add(currentBand.BandNumber);
			}
			
			sortedNumbers.Sort();
			
			return(sortedNumbers);
		}
		
		/// <summary>
		/// Adds a GreyscaleChannel to the index of channels
		/// stored in the current ImageCube.
		/// </summary>
		/// <param name="newChannel">
		/// The GreyscaleChannel to add to the index of channels.
		/// </param>
		public void AddGreyscaleChannel (GreyscaleChannel newChannel)
		{
			// Channel names must be unique across the whole cube; GenerateChannels throws on the
			// first duplicate, leaving earlier channels registered.
			if(this._GreyscaleChannels.Contains(newChannel.ImageName))
			{
				throw new ArgumentException("The image cube already contains a channel named '" + newChannel.ImageName + "'.");
			}
			else
			{
				this._GreyscaleChannels.Add(newChannel.ImageName, newChannel);
			}
		}
		
		/// <summary>
		/// Gets the GreyscaleChannel object with the specified ImageName
		/// from the image cube.
		/// </summary>
		/// <param name="channelName">
		/// The name of the image, which must have already
		/// been added to the cube.
		/// </param>
		/// <returns>
		/// The GreyscaleChannel object with the specified channelName
		/// if it exists in the cube.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// Thrown if the specified channel name does does not exist in the cube.
		/// </exception>
		public GreyscaleChannel GetGreyscaleChannel(string channelName)
		{
			if(!this._GreyscaleChannels.Contains(channelName))
			{
				throw new ArgumentException("The image cube does not contain a channel named '" + channelName + "'.");
			}
			return((GreyscaleChannel) this._GreyscaleChannels[channelName]);
		}
		
		/// <summary>
		/// Adds the channel if its name is new, otherwise replaces the stored channel under that
		/// name.
		/// </summary>
		public void UpdateGreyscaleChannel(GreyscaleChannel channel)
		{
			if(!this._GreyscaleChannels.Contains(channel.ImageName))
			{
				this.AddGreyscaleChannel(channel);
			}
			else
			{
				this._GreyscaleChannels[channel.ImageName] = channel;
			}
		}

		/// <summary>
		/// Returns a boolean indicating whether the cube contains
		/// the specified channel name.
		/// </summary>
		/// <param name="channelName">
		/// The name of the GreyscaleChannel to search for.
		/// </param>
		/// <returns>
		/// True if the cube contains the channel, and false otherwise.
		/// </returns>
		public bool ContainsGreyscaleChannel(string channelName)
		{
			// Searches the channel sets, not the name table, so it reflects channels from
			// GetChannelPermutations even before GenerateChannels registers them.
			for(int setCC = 0; setCC < this._GreyscaleChannelSets.Length; setCC++)
			{
				if(this._GreyscaleChannelSets[setCC].ContainsChannel(channelName))
				{
					return(true);
				}
			}
			return(false);
		}
		
		/// <summary>
		/// Retrieves the names of the channels in the cube.
		/// </summary>
		/// <returns>
		/// A string[] containing the names of the channels
		/// in the cube.
		/// </returns>
		public string[] GetGreyscaleChannelNames()
		{
			ArrayList names = new ArrayList();
			for(int setCC = 0; setCC < this._GreyscaleChannelSets.Length; setCC++)
			{
				string[] setChannels = this._GreyscaleChannelSets[setCC].GetChannelNames();
				for(int channelCC = 0; channelCC < setChannels.Length; channelCC++)
				{
					names.Add(setChannels[channelCC]);
				}
			}
			// The throwaway array supplies the string[] element type for ToArray.
			return((string[]) names.ToArray(new string[]{"1","2"}.GetType()));
		}
		
		/// <summary>
		/// Retrieves an array of all channels in the cube,
		/// sorted in a numerical manner.
		/// </summary>
		/// <returns>
		/// A GreyscaleChannel[] containing the channels in the cube,
		/// sorted in a numerical manner.
		/// </returns>
		public GreyscaleChannel[] GetSortedGreyscaleChannels()
		{
			this.CreateDebugMessage("Obtaining sorted greyscale channels.");

			ArrayList sortedList = new ArrayList();
			foreach(string channelName in this._GreyscaleChannels.Keys)
			{
				sortedList.Add(GetGreyscaleChannel(channelName));
			}
			// Uses the channels' own comparison, so the order follows that rule and not the order
			// of insertion.
			sortedList.Sort();
			GreyscaleChannel protoChannel = new GreyscaleChannel(this, 1, BandCombineMethod.Average);
			return((GreyscaleChannel[]) sortedList.ToArray(protoChannel.GetType()));
		}
		
		/// <summary>
		/// Gets a ThreeChannelImage[] containing all permutations of the input
		/// GreyscaleChannel[] of statistical or moment data.
		/// </summary>
		/// <param name="sourceChannels">
		/// The GreyscaleChannel[] to obtain permutations from.
		/// </param>
		/// <returns>
		/// A ThreeChannelImage[] reflecting all permutations of the input channels.
		/// </returns>
		public ThreeChannelImage[] GetStatisticalThreeChannelImages(GreyscaleChannel[] sourceChannels)
		{
			ArrayList permutations = new ArrayList();
			this.CreateDebugMessage("Begin statistical three channel image permutations.");
			
			// In restricted mode red < green < blue by index, giving each unordered triple once (n
			// channels give n choose 3 images, e.g. 4 give 4). Unrestricted mode allows every
			// ordering of distinct indices (4 channels give 24).
			int redEnd = sourceChannels.Length-2;
			if(this.ProcessingConfig.GenerateStatisticalImageThreeChannelPermutationsUnrestricted)
			{
				redEnd = sourceChannels.Length;
			}
			
			for(int rc = 0; rc < redEnd; rc++)
			{
				int greenStart = rc + 1;
				int greenEnd = sourceChannels.Length-1;
				
				if(this.ProcessingConfig.GenerateStatisticalImageThreeChannelPermutationsUnrestricted)
				{
					greenStart = 0;
					greenEnd = sourceChannels.Length;
				}
				
				for(int gc = greenStart; gc < greenEnd; gc++)
				{
					if(rc == gc)
					{
						this.CreateDebugMessage ("The red and green channels are identical. This branch of permutation will not be used.");
						continue;
					}
		
					int blueStart = gc + 1;
					
					if(this.ProcessingConfig.GenerateStatisticalImageThreeChannelPermutationsUnrestricted)
					{
						blueStart = 0;
					}
					
					for(int bc = blueStart; bc < sourceChannels.Length; bc++)
					{
						bool shouldContinue = true;
						if(rc == bc)
						{
							this.CreateDebugMessage ("The red and blue channels are identical. This branch of permutation will not be used.");
							shouldContinue = false;
						}
						if(gc == bc)
						{
							this.CreateDebugMessage ("The green and blue channels are identical. This branch of permutation will not be used.");
							shouldContinue = false;
						}
						
						if(shouldContinue)
						{
							GreyscaleChannel[] channelArray = new GreyscaleChannel[3];
							channelArray[0] = sourceChannels[rc];
							channelArray[1] = sourceChannels[gc];
							channelArray[2] = sourceChannels[bc];
			
							// stats images cannot be grouped with any other channels.
							ThreeChannelImage newImage = new ThreeChannelImage(this, channelArray);
							newImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
							newImage.OutputFormats = this.OutputConfig.OutputFormats;
							newImage.UseInStandardLumaColourImages = this.ProcessingConfig.GenerateLumaColourVariationsFromStatisticalChannels;
							newImage.ParentCube = this;
							newImage.NamePrefix = "FC-3C-Statistical-";
							permutations.Add(newImage);
						}
					}
				}
			}
			this.CreateDebugMessage("End statistical three channel image permutations.");
			ThreeChannelImage protoImage = new ThreeChannelImage(this);
			return((ThreeChannelImage[]) permutations.ToArray(protoImage.GetType()));
		}
		
		public ThreeChannelImage[] GetCalculatedThreeChannelImages(GreyscaleChannel[] sourceChannels, CalculatedChannelCombinationConfig combineConfig)
		{
			ArrayList permutations = new ArrayList();
			
			SpectralBand[] sortedBands = this.GetSortedBands();
			
			this.CreateDebugMessage("Begin calculated three channel image permutations - method '" + combineConfig.CombineMethod.ToString() + "'.");
			
			// Each colour is a band pair (first, second) with first index strictly below second;
			// the inner loops start at 1 since a second index of 0 could never pass that check.
			// Six nested loops make this grow as roughly n^6 in band count, with a debug message
			// at every level.
			for(int bc=0; bc < sortedBands.Length; bc++)
			{
				this.CreateDebugMessage("\tRed band 1: '" + sortedBands[bc].BandName + "'.");
				for(int rec=1; rec < sortedBands.Length; rec++)
				{
					this.CreateDebugMessage("\t\tRed band 2: '" + sortedBands[rec].BandName + "'.");
					bool continueFlag = true;
					if(bc == rec)
					{
						this.CreateDebugMessage ("The two red bands are identical. This branch of permutation will not be used.");
						continueFlag = false;
					}
					if(continueFlag && bc > rec)
					{
						this.CreateDebugMessage ("The first red band is greater than the second. This branch of permutation will not be used.");
						continueFlag = false;
					}
	
					if(continueFlag)
					{
						for(int gc=0; gc < sortedBands.Length; gc++)
						{
							this.CreateDebugMessage("\t\t\tGreen band 1: '" + sortedBands[gc].BandName + "'.");
							for(int gec=1; gec < sortedBands.Length; gec++)
							{
								this.CreateDebugMessage("\t\t\t\tGreen band 2: '" + sortedBands[gec].BandName + "'.");
								continueFlag = true;
								if(gc == gec)
								{
									this.CreateDebugMessage("The two green bands are identical. This branch of permutation will not be used.");
									continueFlag = false;
								}
								if(continueFlag && gc > gec)
								{
									this.CreateDebugMessage("The first green band is greater than the second. This branch of permutation will not be used.");
									continueFlag = false;
								}
								if(continueFlag && bc == gc && rec == gec)
								{
									this.CreateDebugMessage("The red and green channels of this calculated three-channel combination are identical. This branch of permutation will not be used.");
									continueFlag = false;
								}
								
								if(continueFlag)
								{
									for(int bbc=0; bbc < sortedBands.Length; bbc++)
									{
										this.CreateDebugMessage("\t\t\t\t\tBlue band 1: '" + sortedBands[bbc].BandName + "'.");
										for(int bec=1; bec < sortedBands.Length; bec++)
										{
											this.CreateDebugMessage("\t\t\t\t\t\tBlue band 2: '" + sortedBands[bec].BandName + "'.");
											continueFlag = true;
											if(bbc == bec)
											{
												this.CreateDebugMessage("The two blue bands are identical. This branch of permutation will not be used.");
												continueFlag = false;
											}
											if(continueFlag && bbc > bec)
											{
												this.CreateDebugMessage("The first blue band is greater than the second. This branch of permutation will not be used.");
												continueFlag = false;
											}
											if(continueFlag && bc == bbc && rec == bec)
											{
												this.CreateDebugMessage("The red and blue channels of this calculated three-channel combination are identical. This branch of permutation will not be used.");
												continueFlag = false;
											}
											if(continueFlag && gc == bbc && gec == bec)
											{
												this.CreateDebugMessage("The green and blue channels of this calculated three-channel combination are identical. This branch of permutation will not be used.");
												continueFlag = false;
											}
											
											// The pattern tests are tried in order and the first
											// match wins, so an image is added at most once per
											// position even if it fits several patterns.
											if(continueFlag)
											{
												// this is a valid permutation, now check to see if we're in the appropriate pattern of indices
												bool shouldAdd = false;
												
												if(combineConfig.GenerateThreeChannelSimilarMotion && IsSimilarMotion(bc, rec, gc, gec, bbc, bec))
												{
													this.CreateDebugMessage("This is a case of similar motion, and the option to generate similar motion combinations is enabled. This variation will be included.");
													shouldAdd = true;
												}
												if(!shouldAdd && combineConfig.GenerateThreeChannelObliqueMotion && IsObliqueMotion(bc, rec, gc, gec, bbc, bec))
												{
													this.CreateDebugMessage("This is a case of oblique motion, and the option to generate oblique motion combinations is enabled. This variation will be included.");
													shouldAdd = true;
												}
												if(!shouldAdd && combineConfig.GenerateThreeChannelOtherPermutations)
												{
													this.CreateDebugMessage("This combination does not conform to a known pattern, but the option to generate other permutations is enabled. This variation will be included.");
													shouldAdd = true;
												}
												
												if(shouldAdd)
												{
													ThreeChannelImage calcdImage = this.GetCalculatedThreeChanelImage(sortedBands, sourceChannels, combineConfig, bc, rec, gc, gec, bbc, bec);
													if(calcdImage == null)
													{
														this.CreateDebugMessage("Unable to obtain the channels for this image permutation.");
													}
													else
													{
														permutations.Add(calcdImage);
													}
													// The reciprocal swaps first and second band in
													// every colour pair; it is only found if the
													// calculated channels include the reversed pairs,
													// otherwise it is logged and skipped.
													if(combineConfig.GenerateThreeChannelReciprocal)
													{
														this.CreateDebugMessage("The option to generate reciprocal images is enabled. Attempting to locate the channels for the reciprocal of the current image.");
														ThreeChannelImage reciprocalImage = this.GetCalculatedThreeChanelImage(sortedBands, sourceChannels, combineConfig, rec, bc, gec, gc, bec, bbc);
														if(reciprocalImage == null)
														{
															this.CreateDebugMessage("Unable to obtain the channels for the reciprocal of this image permutation.");
														}
														else
														{
															permutations.Add(reciprocalImage);
														}
													}
												} // end if(shouldAdd)
											} // end if(continueFlag)
										} // end for(int bec=1; bec < sortedBands.Length; bec++)
									} // end for(int bbc=0; bbc < sortedBands.Length; bbc++)
								} // end if(continueFlag)
							} // end for(int gec=1; gec < sortedBands.Length; gec++)
						} // end for(int gc=0; gc < sortedBands.Length; gc++)
					} // end if(continueFlag)
				} // end for(int rec=1; rec < sortedBands.Length; rec++)
			} // end for(int bc=0; bc < sortedBands.Length; bc++)
			
			this.CreateDebugMessage("End calculated three channel image permutations - method '" + combineConfig.CombineMethod.ToString() + "'.");
			
			ThreeChannelImage protoImage = new ThreeChannelImage(this);
			return((ThreeChannelImage[]) permutations.ToArray(protoImage.GetType()));
		}

		/// <summary>
		/// Gets a new ThreeChannelImage object based on the specified spectral bands, permutations
		/// of calculated channels, and combination method.
		/// </summary>
		protected ThreeChannelImage GetCalculatedThreeChanelImage(SpectralBand[] bands, GreyscaleChannel[] sourceChannels, CalculatedChannelCombinationConfig combineConfig, int redBand1, int redBand2, int greenBand1, int greenBand2, int blueBand1, int blueBand2)
		{
			GreyscaleChannel[] channelArray = new GreyscaleChannel[3];
			bool continueFlag = true;
			
			this.CreateDebugMessage("Attempting to locate the channels for the image combination:");
			this.CreateDebugMessage("\tRed channel band 1: '" + bands[redBand1].BandName + "'.");
			this.CreateDebugMessage("\tRed channel band 2: '" + bands[redBand2].BandName + "'.");
			this.CreateDebugMessage("\tGreen channel band 1: '" + bands[greenBand1].BandName + "'.");
			this.CreateDebugMessage("\tGreen channel band 2: '" + bands[greenBand2].BandName + "'.");
			this.CreateDebugMessage("\tBlue channel band 1: '" + bands[blueBand1].BandName + "'.");
			this.CreateDebugMessage("\tBlue channel band 2: '" + bands[blueBand2].BandName + "'.");
			
			// Each colour is looked up only if the previous ones were found; any missing colour
			// makes the whole image null.
			channelArray[0] = this.GetCalculatedChannel(sourceChannels, bands[redBand1].BandName, bands[redBand2].BandName);
			if(channelArray[0] == null)
			{
				this.CreateDebugMessage("Unable to locate the red channel for this image in the available greyscale channels.");
				continueFlag = false;
			}
			if(continueFlag)
			{
				channelArray[1] = this.GetCalculatedChannel(sourceChannels, bands[greenBand1].BandName, bands[greenBand2].BandName);
				if(channelArray[1] == null)
				{
					this.CreateDebugMessage("Unable to locate the green channel for this image in the available greyscale channels.");
					continueFlag = false;
				}
			}
			if(continueFlag)
			{
				channelArray[2] = this.GetCalculatedChannel(sourceChannels, bands[blueBand1].BandName, bands[blueBand2].BandName);
				if(channelArray[2] == null)
				{
					this.CreateDebugMessage("Unable to locate the blue channel for this image in the available greyscale channels.");
					continueFlag = false;
				}
			}
			
			if(continueFlag)
			{
				ThreeChannelImage returnImage = new ThreeChannelImage(this, channelArray);
				
				if(returnImage.HasMutuallyExclusiveBands())
				{
					this.CreateDebugMessage ("# Debug: image '" + returnImage.ImageName + "' contains mutually exclusive bands and will not be included.");
					continueFlag = false;
				}
				if(continueFlag)
				{	
					returnImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
					returnImage.OutputFormats = this.OutputConfig.OutputFormats;
					returnImage.UseInStandardLumaColourImages = combineConfig.UseThreeChannelPermuatationsInLumaColourImages;
					returnImage.ParentCube = this;
					returnImage.NamePrefix = "FC-3C-Calculated-";
					return(returnImage);
				}
			}
			
			return(null);
		}
		
		/// <summary>
		/// Similar motion: the first bands rise strictly red to green to blue and so do the second
		/// bands. For example pairs (0,3),(1,4),(2,5) qualify.
		/// </summary>
		protected bool IsSimilarMotion(int redBand1, int redBand2, int greenBand1, int greenBand2, int blueBand1, int blueBand2)
		{
			bool returnFlag = true;
			
			if(!(redBand1 < greenBand1))
			{
				this.CreateDebugMessage("The first red band is greater than or equal to the first green band. This is not a case of similar motion.");
				returnFlag = false;
			}
			if(!(redBand2 < greenBand2))
			{
				this.CreateDebugMessage("The second red band is greater than or equal to the second green band. This is not a case of similar motion.");
				returnFlag = false;
			}
			if(!(redBand1 < blueBand1))
			{
				this.CreateDebugMessage("The first red band is greater than or equal to the first blue band. This is not a case of similar motion.");
				returnFlag = false;
			}
			if(!(redBand2 < blueBand2))
			{
				this.CreateDebugMessage("The second red band is greater than or equal to the second blue band. This is not a case of similar motion.");
				returnFlag = false;
			}
			if(!(greenBand1 < blueBand1))
			{
				this.CreateDebugMessage("The first green band is greater than or equal to the first blue band. This is not a case of similar motion.");
				returnFlag = false;
			}
			if(!(greenBand2 < blueBand2))
			{
				this.CreateDebugMessage("The second green band is greater than or equal to the second blue band. This is not a case of similar motion.");
				returnFlag = false;
			}

			return(returnFlag);
		}
		
		/// <summary>
		/// Oblique motion: one side of every pair is the same band while the other side rises
		/// strictly red to green to blue, e.g. (0,2),(0,3),(0,4). If neither side is shared by all
		/// three, the result is false.
		/// </summary>
		protected bool IsObliqueMotion(int redBand1, int redBand2, int greenBand1, int greenBand2, int blueBand1, int blueBand2)
		{
			bool returnFlag = true;
			bool hasMatch = false;
			
			if(redBand1 == greenBand1 && greenBand1 == blueBand1)
			{
				hasMatch = true;
				if(redBand2 == greenBand2 || redBand2 == blueBand2 || greenBand2 == blueBand2)
				{
					this.CreateDebugMessage("The first bands of each channel match, but one or more of the second bands of each channel also match. This is not a case of oblique motion.");
					returnFlag = false;
				}
				if(!(redBand2 < greenBand2))
				{
					this.CreateDebugMessage("The second red band is greater than or equal to the second green band. This is not a case of oblique motion.");
					returnFlag = false;
				}
				if(!(redBand2 < blueBand2))
				{
					this.CreateDebugMessage("The second red band is greater than or equal to the second blue band. This is not a case of oblique motion.");
					returnFlag = false;
				}
				if(!(greenBand2 < blueBand2))
				{
					this.CreateDebugMessage("The second green band is greater than or equal to the second blue band. This is not a case of oblique motion.");
					returnFlag = false;
				}
			}
			if(redBand2 == greenBand2 && greenBand2 == blueBand2)
			{
				hasMatch = true;
				if(redBand1 == greenBand1 || redBand1 == blueBand1 || greenBand1 == blueBand1)
				{
					this.CreateDebugMessage("The second bands of each channel match, but one or more of the first bands of each channel also match. This is not a case of oblique motion.");
					returnFlag = false;
				}
				if(!(redBand1 < greenBand1))
				{
					this.CreateDebugMessage("The second red band is greater than or equal to the second green band. This is not a case of oblique motion.");
					returnFlag = false;
				}
				if(!(redBand1 < blueBand1))
				{
					this.CreateDebugMessage("The second red band is greater than or equal to the second blue band. This is not a case of oblique motion.");
					returnFlag = false;
				}
				if(!(greenBand1 < blueBand1))
				{
					this.CreateDebugMessage("The second green band is greater than or equal to the second blue band. This is not a case of oblique motion.");
					returnFlag = false;
				}
			}
			if(!hasMatch)
			{
				returnFlag = false;
			}
			
			return(returnFlag);
		}	
		
		/// <summary>
		/// Gets the channel whose ReferencedChannels member is the specified
		/// dual dependent channels.
		/// </summary>
		protected GreyscaleChannel GetCalculatedChannel(GreyscaleChannel[] sourceChannels, string band1Name, string band2Name)
		{
			foreach(GreyscaleChannel c in sourceChannels)
			{
				// Matches on band order as well as names, so (a,b) and (b,a) are different
				// channels; channels without exactly two bands are ignored.
				if(c.SpectralBands != null && c.SpectralBands.Length == 2 && c.SpectralBands[0].BandName == band1Name && c.SpectralBands[1].BandName == band2Name)
				{
					return(c);
				}
			}
			this.CreateDebugMessage("The specified GreyscaleChannel array does not contain a channel whose first band is named '" + band1Name + "' and whose second band is named '" + band2Name + "'.");
			return(null);
		}
		
		/// <summary>
		/// Gets and returns all permutations of three-channel images based on the input greyscale
		/// channels.
		/// </summary>
		/// <param name="channels">
		/// The input greyscale channels to be combined.
		/// </param>
		/// <returns>
		/// A ThreeChannelImage[] containing all permutations of input channels.
		/// </returns>
		public ThreeChannelImage[] GetThreeChannelImages(GreyscaleChannel[] channels)
		{
			ArrayList permutations = new ArrayList();
			SpectralBand[] sortedBands = this.GetSortedBands();
			int maximumBand = this.GetMaximumBandNumber();
			
			// add custom Three-Channel Images
			if(!this.ProcessingConfig.GenerateCustomThreeChannelImages)
			{
				this.CreateDebugMessage("The GenerateCustomThreeChannelImages option is disabled. Skipping creation of any custom three-channel images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateCustomThreeChannelImages option is enabled.");
				foreach(CustomThreeChannelImageConfig config in this.ProcessingConfig.CustomThreeChannelImageConfigurations)
				{
					// The config resolves its channels against this cube first, so this must run
					// after GenerateChannels; Generate reports whether that succeeded.
					config.GetChannelsFromImageCube(this);
					if(config.Generate)
					{
						GreyscaleChannel[] sourceChannels = new GreyscaleChannel[3]{
							config.RedChannel,
							config.GreenChannel,
							config.BlueChannel
						};
						
						ThreeChannelImage newImage = new ThreeChannelImage(this, sourceChannels);
						// An empty name keeps whatever name the image generates for itself.
						if(config.UserDefinedName != "")
						{
							newImage.UserDefinedName = config.UserDefinedName;
						}
						newImage.InputTransformations = config.InputTransformations;
						newImage.OutputTransformations = config.OutputTransformations;
						newImage.IncludeInSecondOrderImages = config.IncludeInSecondOrderImages;
						newImage.IsCustomImage = true;
						newImage.OutputFormats = this.OutputConfig.OutputFormats;
						permutations.Add(newImage);
					}
				}
			}
			
			// three channel images - standard order
			if(!this.ProcessingConfig.GenerateStandardThreeChannelImages)
			{
				this.CreateDebugMessage("The GenerateStandardThreeChannelImages option is disabled. Skipping creation of any standard three-channel images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateStandardThreeChannelImages option is enabled.");
				for(int ric = 0; ric < channels.Length; ric++)
				{
					GreyscaleChannel redChannel = channels[ric];
					
					// include standard, natural-order images
					if(redChannel.UseAsThreeChannelChannel)
					{
						// The red channel must end at least two band numbers below the highest
						// band so there is room for green and blue above it; green needs at least
						// one above.
						int redMaximum = redChannel.GetMaximumBandNumber();
						int redTest = maximumBand - redMaximum;
						if(!(redTest < 2))
						{
							for(int gic = 0; gic < channels.Length; gic++)
							{
								GreyscaleChannel greenChannel = channels[gic];
								
								if(greenChannel.UseAsThreeChannelChannel)
								{
									int greenMinimum = greenChannel.GetMinimumBandNumber();
									// Channels must not overlap in band numbers and must rise red
									// to green to blue, so standard images keep natural spectral
									// order.
									if(greenMinimum > redMaximum)
									{
										// the minimum spectral band of the next channel is greater than
										// the max of the next. fill test pool with current band for easy
										// check to see if we're valid for blue-band inclusion
										
										int greenMaximum = greenChannel.GetMaximumBandNumber();
										int greenTest = maximumBand - greenMaximum;
										if(!(greenTest < 1))
										{
											for(int bic = 0; bic < channels.Length; bic++)
											{
												GreyscaleChannel blueChannel = channels[bic];
												
												if(blueChannel.UseAsThreeChannelChannel)
												{
													int blueMinimum = blueChannel.GetMinimumBandNumber();
													if(blueMinimum > greenMaximum)
													{
														GreyscaleChannel[] sourceChannels = new GreyscaleChannel[3]{
															redChannel,
															greenChannel,
															blueChannel
														};
														
														ThreeChannelImage newImage = new ThreeChannelImage(this, sourceChannels);
														
														if(this.OutputConfig.RenameRGBFiles)
														{
															newImage.RemovePrefixIfRGB(this.InputConfig.RedBandName, this.InputConfig.GreenBandName, this.InputConfig.BlueBandName);
														}
														bool include = true;
														if(newImage.HasMutuallyExclusiveBands())
														{
															this.CreateDebugMessage ("# Debug: image '" + newImage.ImageName + "' contains mutually exclusive bands and will not be included.");
															include = false;
														}
														if(newImage.ContainsDisallowedChannels())
														{
															this.CreateDebugMessage ("# Debug: image '" + newImage.ImageName + "' contains bands which are not allowed in three-channel images. It will not be included.");
															include = false;
														}
														if(include)
														{
															newImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
															newImage.OutputFormats = this.OutputConfig.OutputFormats;
															permutations.Add(newImage);
														}
													} // end if(blueMinimum > greenMaximum)
												} // end if(blueChannel.UseAsThreeChannelChannel)
											} // end for(int bic = 0; bic < channels.Length; bic++)
										} // end if(!(greenTest < 1))
									} // end if(greenMinimum > redMaximum)
								} // end if(greenChannel.UseAsThreeChannelChannel)
							} // end for(int gic = 0; gic < channels.Length; gic++)
						} // end if(!(redTest < 2))
					} // end if(redChannel.UseAsThreeChannelChannel)
				} // end for(int ric = 0; ric < channels.Length; ric++)
			}
			
			// three channel images - statistical, calculated images
			
			if(!this.ProcessingConfig.GenerateStatisticalImageThreeChannelPermutations)
			{
				this.CreateDebugMessage("The GenerateStatisticalImageThreeChannelPermutations option is disabled. Skipping creation of any statistical three-channel images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateStatisticalImageThreeChannelPermutations option is enabled.");
				// The statistical sets are filled by GetChannelPermutations, so with statistical
				// channels disabled this loop has nothing to do.
				foreach(GreyscaleChannelSet s in this._StatisticalCubeSets)
				{
					if(s.UseAsThreeChannelChannels)
					{
						ThreeChannelImage[] moreImages = this.GetStatisticalThreeChannelImages(s.Channels);
						foreach(ThreeChannelImage c in moreImages)
						{
							permutations.Add(c);
						}
					}
				}
			}
			
			if(!this.ProcessingConfig.GenerateCalculatedThreeChannelImages)
			{
				this.CreateDebugMessage("The GenerateCalculatedThreeChannelImages option is disabled. Skipping creation of any calculated three-channel images.");
			}
			else
			{
				this.CreateDebugMessage("The GenerateCalculatedThreeChannelImages option is enabled.");
				foreach(CalculatedChannelSet s in this._CalculatedChannels)
				{
					ThreeChannelImage[] moreImages = this.GetCalculatedThreeChannelImages(s.Channels, s.Config);
					foreach(ThreeChannelImage c in moreImages)
					{
						permutations.Add(c);
					}
				}
			}
			
			ThreeChannelImage protoImage = new ThreeChannelImage(this);
			return((ThreeChannelImage[]) permutations.ToArray(protoImage.GetType()));
		}
		
		public ColourGradientImage[] GetColourGradientImages()
		{
			ArrayList images = new ArrayList();

			foreach(TintMapping tintMapping in this.ProcessingConfig.GradientMappings)
			{
				// check to make sure that this mapping is valid:
				string greyscaleChannelName = "";
				bool channelFlag = true;
				// Any exception while resolving the reference counts as a missing channel, and the
				// mapping is skipped instead of stopping the run.
				try
				{
					greyscaleChannelName = tintMapping.Channel.GetChannelName(this);
				}
				catch(Exception)
				{
					this.CreateDebugMessage("The band or channel referenced for the gradient-mapped image ('" + tintMapping.Channel.ReferenceName + "') does not appear to exist in the image cube. This mapping will not be used.");
					channelFlag = false;
				}
				if(channelFlag && greyscaleChannelName == "")
				{
					this.CreateDebugMessage("Error: an empty string was passed as a reference to a channel as part of a gradient mapping. This mapping will be ignored.");
					channelFlag = false;
				}
				
				bool gradientFlag = true;
				string gradientName = tintMapping.TintName;
				// An unknown gradient is skipped without a message; only an empty name is logged.
				if(!this.ColourConfig.ContainsGradient(gradientName))
				{
					gradientFlag = false;
				}
				if(gradientFlag && gradientName == "")
				{
					this.CreateDebugMessage("Error: an empty string was passed as a reference to a gradient as part of a gradient mapping. This mapping will be ignored.");
					gradientFlag = false;
				}
				
				if(channelFlag && gradientFlag)
				{
					// Channel lookup throws if the resolved name was never registered through
					// AddGreyscaleChannel.
					GreyscaleChannel sourceChannel = this.GetGreyscaleChannel(greyscaleChannelName);
					ColourGradient gradient = this.ColourConfig.GetGradient(gradientName);
					ColourGradientImage newImage = new ColourGradientImage(this, sourceChannel, gradient);
					newImage.OutputFormats = this.OutputConfig.OutputFormats;
					newImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
					newImage.ParentCube = this;
					images.Add(newImage);
				}
			}
			
			ColourGradientImage protoImage = new ColourGradientImage(this);
			return((ColourGradientImage[]) images.ToArray(protoImage.GetType()));
		}

		public LumaColourImage[] GetTintedChannels(GreyscaleChannel[] channels)
		{
			ArrayList images = new ArrayList();

			foreach(TintMapping tintMapping in this.ProcessingConfig.TintMappings)
			{
				// check to make sure that this mapping is valid:
				string greyscaleChannelName = "";
				bool channelFlag = true;
				try
				{
					greyscaleChannelName = tintMapping.Channel.GetChannelName(this);
				}
				catch(Exception)
				{
					this.CreateDebugMessage("The band or channel referenced for the tinted image ('" + tintMapping.Channel.ReferenceName + "') does not appear to exist in the image cube. This mapping will not be used.");
					channelFlag = false;
				}
				if(channelFlag && greyscaleChannelName == "")
				{
					this.CreateDebugMessage("Error: an empty string was passed as a reference to a channel as part of a tint mapping. This mapping will be ignored.");
					channelFlag = false;
				}
				
				bool colourFlag = true;
				if(!this.ColourConfig.ContainsTintingColour(tintMapping.TintName))
				{
					colourFlag = false;
				}
				if(colourFlag && tintMapping.TintName == "")
				{
					this.CreateDebugMessage("Error: an empty string was passed as a reference to a tinting colour as part of a tint mapping. This mapping will be ignored.");
					colourFlag = false;
				}
				
				if(channelFlag && colourFlag)
				{
					GreyscaleChannel sourceChannel = this.GetGreyscaleChannel(greyscaleChannelName);
					TintingColour tintColour = this.ColourConfig.GetTintingColour(tintMapping.TintName);
					LumaColourImage newImage = new LumaColourImage(this, sourceChannel.ImageName, tintColour.TintingColourName);
					newImage.OutputFormats = this.OutputConfig.OutputFormats;
					newImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
					newImage.ParentCube = this;
					newImage.IncludeInSecondOrderImages = tintMapping.IncludeInSecondOrderImages;
					// Tinted images that feed second-order images are also marked as usable for
					// luminance.
					newImage.UseAsLuminanceChannel = newImage.IncludeInSecondOrderImages;
					newImage.UserDefinedName = "FC-Tn-" + OutputImage.WrapNameComponentIfComplex(sourceChannel.ImageName) + "-" + OutputImage.WrapNameComponentIfComplex(tintColour.TintingColourName);
					newImage.LumaChannel = sourceChannel;
					newImage.TintingColour = tintColour;
					images.Add(newImage);
				}
			}
			
			LumaColourImage protoImage = new LumaColourImage(this);
			return((LumaColourImage[]) images.ToArray(protoImage.GetType()));
		}
		
		protected LumaColourImage[] GetLumaColourImages()
		{
			ArrayList images = new ArrayList();
			GreyscaleChannel[] greyscaleChannels = this.GetSortedGreyscaleChannels();
			
			// This method is also reached when only DCS enhanced contrast is on, so the standard
			// variations are guarded here separately.
			if(this.ProcessingConfig.GenerateLumaColourImages)
			{
				// Tinted images are used only when the individual-band option is also on.
				if(this.ProcessingConfig.GenerateLumaColourVariationsFromIndividualBands && this.ProcessingConfig.GenerateLumaColourVariationsFromTintedImages)
				{
					foreach(LumaColourImage tintedImage in this._TintedChannels)
					{
						if(tintedImage.IncludeInSecondOrderImages)
						{
							images = this.GetValidLumaColourVariations(images, greyscaleChannels, tintedImage);
						}
					}
				}
				
				if(this.ProcessingConfig.GenerateLumaColourVariationsFromGradientMappedImages)
				{
					foreach(ColourGradientImage gradientImage in this.ColourGradientImages)
					{
						images = this.GetValidLumaColourVariations(images, greyscaleChannels, gradientImage);
					}
				}
				
				if(this.ProcessingConfig.GenerateLumaColourVariationsFromThreeChannelImages)
				{
					foreach(ThreeChannelImage threeChannelImage in this._ThreeChannelImages)
					{
						if(threeChannelImage.IncludeInSecondOrderImages)
						{
							if(!threeChannelImage.IsCustomImage || this.ProcessingConfig.GenerateLumaColourVariationsFromCustomThreeChannelImages)
							{
								images = this.GetValidLumaColourVariations(images, greyscaleChannels, threeChannelImage);
							}
						}
					}
				}
				
				// Relies on GetDCSImages having run first in GeneratePermutations; the length
				// check covers the case where DCS generation was off.
				if(this.ProcessingConfig.GenerateDCSImagesFromIndividualChannels && this.ProcessingConfig.GenerateLumaColourVariationsFromDCSImages && this._DCSImages.Length > 0)
				{
					foreach(DCSImage dcsImage in this._DCSImages)
					{
						if(dcsImage.UseInStandardLumaColourImages)
						{
							images = this.GetValidLumaColourVariations(images, greyscaleChannels, dcsImage);
						}
					}
				}
			}
			
			if(this.ProcessingConfig.GenerateDCSEnhancedContrast && this._DCSImages.Length > 0)
			{
				foreach(DCSImage dcsImage in this._DCSImages)
				{
					if(dcsImage.DCSConfiguration.UseInDCSEnhancedContrast)
					{
						// Create an enhanced contrast image composing the DCS luma from the source image
						// and the colour from the source image.
						LumaColourImage newImage = new LumaColourImage(this, dcsImage.SourceImage.ImageName, dcsImage.ImageName);
						newImage.OutputFormats = this.OutputConfig.OutputFormats;
						newImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
						newImage.LumaChannel = dcsImage;
						newImage.ColourFilePath = dcsImage.SourceImage.GetFilePathWithPrimaryExtension();
						newImage.UserDefinedName = "FC-DCS_EC-(" + dcsImage.SourceImage.ImageName + ")-" + dcsImage.GetDCSTypeName();
						images.Add(newImage);
					}
				}
			}
			
			LumaColourImage protoImage = new LumaColourImage(this);
			return((LumaColourImage[]) images.ToArray(protoImage.GetType()));
		}
		
		protected bool IncludeLCVariation(GreyscaleChannel lumaChan, MultiChannelImage colourImage)
		{
			if(!lumaChan.UseAsLuminanceChannel)
			{
				this.CreateDebugMessage("The channel '" + lumaChan.ImageName + "' is configured to not be used as a luminance channel. It will not be used.");
				return(false);
			}
			
			// Statistical luma channels skip the overlap test because they always share bands with
			// any colour image.
			if(!lumaChan.UsesAllSpectralBands && colourImage.HasMutuallyExclusiveBands(lumaChan))
			{
				this.CreateDebugMessage("# Debug: luma/colour combination '" + lumaChan.ImageName + "' / '" + colourImage.ImageName + "' contains mutually exclusive bands and will not be included.");
				return(false);
			}
			else
			{
				if(lumaChan.UsesAllSpectralBands)
				{
					// include all luminance images based on all spectral information
					if(!this.ProcessingConfig.GenerateLumaColourVariationsFromStatisticalChannels)
					{
						this.CreateDebugMessage("The option to generate Colour/Luma variations from statistical channels is not enabled, and the luminance channel '" + lumaChan.ImageName + "' is a statistical channel. It will not be used.");
						return(false);
					}
				}
				if(!colourImage.IncludeInSecondOrderImages)
				{
					this.CreateDebugMessage("The colour image '" + colourImage.ImageName + "' has the flag to include in second-order images disabled. It will not be used.");
					return(false);
				}
			
				// A luminance channel over exactly the same three single bands as the colour
				// image, in the same order, would only reproduce that image, so it is rejected.
				if(lumaChan.BandCombineMode == BandCombineMethod.Luminance && lumaChan.SpectralBands.Length == 3)
				{
					if(colourImage.Channels.Length == 3 && colourImage.Channels[0].SpectralBands.Length == 1 && colourImage.Channels[1].SpectralBands.Length == 1 && colourImage.Channels[2].SpectralBands.Length == 1)
					{
						if(lumaChan.SpectralBands[0].BandName == colourImage.Channels[0].SpectralBands[0].BandName && lumaChan.SpectralBands[1].BandName == colourImage.Channels[1].SpectralBands[0].BandName && lumaChan.SpectralBands[2].BandName == colourImage.Channels[2].SpectralBands[0].BandName)
						{
							// this is a luma channel that is based on an average of the R, G, and B bands of the colour image,
							// essentially replacing the first channel of the greyscale image with the same greyscale image
							return(false);
						}
					}
				}
				
				foreach(GreyscaleChannel colourChan in colourImage.Channels)
				{
					if(colourChan.UsesAllSpectralBands)
					{
						// only greyscaleImages this channel based on all spectral information
						if(!this.ProcessingConfig.GenerateLumaColourVariationsFromStatisticalChannels)
						{
							this.CreateDebugMessage("The option to generate Colour/Luma variations from statistical channels is not enabled, and the colour channel '" + colourChan.ImageName + "' is a statistical channel. It will not be used.");
							return(false);
						}
					}
					else
					{
						// don't greyscaleImages channels that derive from these bands
						if(!this.ProcessingConfig.GenerateLumaColourVariationsFromCombinedChannels && colourChan.SpectralBands.Length > 1)
						{
							this.CreateDebugMessage("The option to generate Colour/Luma variations from combined channels is not enabled, and the colour channel '" + colourChan.ImageName + "' is a statistical channel. It will not be used.");
							return(false);
						}
						
						if(!lumaChan.UsesAllSpectralBands)
						{
							// varFlag records that the luma channel differs from this colour
							// channel. If no difference is found, the luma just repeats one of the
							// colour channels and the pair is rejected.
							bool varFlag = false;
							// if the channels references different numbers of bands or their combine
							// modes don't match, greyscaleImages them
							if(lumaChan.SpectralBands.Length != colourChan.SpectralBands.Length)
							{
								varFlag = true;
							}
							if(lumaChan.SpectralBands.Length > 1 && lumaChan.BandCombineMode != colourChan.BandCombineMode)
							{
								varFlag = true;
							}
							if(!varFlag)
							{
								foreach(SpectralBand checkBand in colourChan.SpectralBands)
								{
									foreach(SpectralBand lumaBand in lumaChan.SpectralBands)
									{
										// Every band pair is compared, so with more than one band
										// any name mismatch, even between bands both channels
										// contain, counts as a difference.
										if(checkBand.BandName != lumaBand.BandName)
										{
											// greyscaleImages this colour channel because
											// one of its composite bands is not contained
											// in the luminance image.
											varFlag = true;
										}
										// don't use this image if it's single-banded for
										// luma images and the band isn't set to be able
										// to be combined.
										if(lumaChan.SpectralBands.Length == 1 && !lumaBand.UseAsLumaChannel)
										{
											this.CreateDebugMessage("The channel '" + lumaChan.ImageName + "' is based on a single band ('" + lumaBand.BandName + "') which is not configured for use in a luminance channel. This combination will not be used.");
											return(false);
										}
									}
								}
							}
							if(!varFlag)
							{
								this.CreateDebugMessage("The luminance image '" + lumaChan.ImageName + "' appears to be identical to one of the channels of the colour image '" + colourImage.ImageName + "'. This combination will not be used.");
								return(false);
							}
						}
					}
					// When the individual-bands option is off, any luma channel with more than one
					// band is rejected, as is any single-band colour channel. The log text for the
					// luma case says the opposite.
					if(!this.ProcessingConfig.GenerateLumaColourVariationsFromIndividualBands)
					{
						// don't use variations based on individual bands
						if(lumaChan.SpectralBands.Length > 1)
						{
							this.CreateDebugMessage("The option to generate Colour/Luma variations from individual bands is not enabled, and the luma channel '" + lumaChan.ImageName + "' contains only a single band. It will not be used.");
							return(false);
						}
						if(colourChan.SpectralBands.Length == 1)
						{
							this.CreateDebugMessage("The option to generate Colour/Luma variations from individual bands is not enabled, and the colour channel '" + colourChan.ImageName + "' contains only a single band. It will not be used.");
							return(false);
						}
					}
				}
			}
			return(true);
		}
		
		protected ArrayList GetValidLumaColourVariations(ArrayList baseList, GreyscaleChannel[] lumaChannels, MultiChannelImage colourImage)
		{
			// Every greyscale channel in the cube is tried as luma for the given colour image, so
			// the output grows as the number of channels times the number of colour images.
			foreach(GreyscaleChannel lumaChan in lumaChannels)
			{
				if(this.IncludeLCVariation(lumaChan, colourImage))
				{
					// if we've reached this point, this is a unique luma/colour
					// variation and should be added.
					LumaColourImage newImage = new LumaColourImage(this, lumaChan.ImageName, colourImage.ImageName);
					newImage.OutputFormats = this.OutputConfig.OutputFormats;
					newImage.OutputTransformations = this.ProcessingConfig.ColourImageOutputTransformations;
					newImage.LumaChannel = lumaChan;
					newImage.ColourFilePath = colourImage.GetFilePathWithPrimaryExtension();
					foreach(GreyscaleChannel colourChan in colourImage.Channels)
					{
						newImage.AddChannel(colourChan);
					}
					baseList.Add(newImage);
				}
			}
			return(baseList);
		}
		
		protected DCSImage[] GetDCSImages()
		{
			ArrayList images = new ArrayList();
			foreach(ThreeChannelImage threeChannelImage in this._ThreeChannelImages)
			{
				bool hasCombinedBands = false;
				bool hasFullSpectralBandsInOneChannel = true;
				foreach(GreyscaleChannel c in threeChannelImage.Channels)
				{
					if(c.SpectralBands.Length > 1)
					{
						hasCombinedBands = true;
					}
					// True only when every channel uses every band, which is how statistical
					// three-channel images are recognised.
					if(c.SpectralBands.Length != this._SpectralBands.Count)
					{
						hasFullSpectralBandsInOneChannel = false;
					}
				}
			
				// An image is used if its combined/individual kind matches the enabled option.
				// Images where every channel uses all bands also qualify when combined-channel DCS
				// is off and custom three-channel configurations exist.
				if((hasCombinedBands && this.ProcessingConfig.GenerateDCSImagesFromCombinedChannels) || (!hasCombinedBands && this.ProcessingConfig.GenerateDCSImagesFromIndividualChannels) || (!this.ProcessingConfig.GenerateDCSImagesFromCombinedChannels && this.ProcessingConfig.CustomThreeChannelImageConfigurations.Length > 0 && hasFullSpectralBandsInOneChannel))
				{
					foreach(DCSParameterSet dcsType in this.ProcessingConfig.DCSTypes)
					{
						DCSImage newImage = new DCSImage(this, threeChannelImage, dcsType);
						newImage.OutputFormats = this.OutputConfig.OutputFormats;
						
						bool shouldAdd = true;
						// Custom images are dropped after the DCS image has been built, so one
						// image is still created per type but not kept.
						if(threeChannelImage.IsCustomImage && !this.ProcessingConfig.GenerateDCSImagesFromCustomThreeChannelImages)
						{
							shouldAdd = false;
						}
						if(shouldAdd)
						{
							images.Add(newImage);
						}
					}
				}
			}
			
			// The prototype exists only to get the element type for ToArray; it is not stored
			// anywhere.
			MultiChannelImage protoImage = new MultiChannelImage(this);
			protoImage.UserDefinedName = "Prototype";
			DCSImage protoDCSImage = new DCSImage(this, protoImage);
			
			return((DCSImage[]) images.ToArray(protoDCSImage.GetType()));
		}
		
		public void CreateDebugMessage(string message)
		{
			if(this._ParentEngine != null)
			{
				this._ParentEngine.GenerateScriptDebugMessage(-1, message);
			}
		}
		
		public void CreateInformationalMessage(string message)
		{
			if(this._ParentEngine != null)
			{
				this._ParentEngine.GenerateScriptInformationalMessage(-1, message);
			}
		}
	}
}
