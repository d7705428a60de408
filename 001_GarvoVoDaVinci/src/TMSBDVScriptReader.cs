/*
 * Splits a Da Vinci script into a sequence of ScriptQuantum pieces that can each be run on their
 * own. GetScriptQuanta reads the file one line at a time and uses regular expressions to recognise
 * comment lines such as '# Section', '# Begin image number(s)' and '# End image number(s)'. It
 * starts a new piece at each begin header that changes the read state, such as the first header
 * after a footer or after the top of the file. While a piece builds up, UpdateReferencedImageList
 * collects the file names in its read( and write( calls, and GetImageNumberFromLine pulls image
 * numbers out of headers and footers. AddCurrentQuantum then wraps the gathered lines with the
 * engine's script header, descriptive comment lines and log marker printf calls, stores the piece
 * and empties the shared line buffer.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
    public class TMSBDVScriptReader
    {
        /// <summary>
        /// Each file produced by processing the primary script
        /// will have this text appended to it.
        /// </summary>
        protected const string _SplitScriptEndPadding = "# This line intentionally left blank.";

        /// <summary>
        /// These are the same texts that the printf lines in AddCurrentQuantum print around each
        /// quantum's body, so the constants and those literals must be changed together. The end
        /// marker begins with the first marker's text, so a plain search for LogMarkerText also
        /// finds LogEndMarkerText lines.
        /// </summary>
        public const string LogMarkerText = "TMSB Log Parse Marker";
        public const string LogEndMarkerText = "TMSB Log Parse Marker - End";

        /// <summary>
        /// <para>If this flag is set to <c>true</c>,
        /// a message will be logged to
        /// each split script when an execution block
        /// cannot be matched to an image number</para>
        /// <para>This can potentially result in cluttered
        /// Da Vinci scripts when executed. However,
        /// it is useful for error tracking.</para>
        /// </summary>
        protected const bool _WriteWarningsToSplitScripts = true;

        /// <summary>
        /// Path opened by GetScriptQuanta. The first constructor sets it to an empty string, which
        /// makes the FileStream constructor throw; that error comes back to the caller wrapped in
        /// an IOException.
        /// </summary>
        protected string _ScriptPath;

        public string ScriptPath
        {
            get { return _ScriptPath; }
            set { _ScriptPath = value; }
        }

        /// <summary>
        /// Supplies the header text (GetDaVinciScriptHeader) that begins every quantum built by
        /// AddCurrentQuantum.
        /// </summary>
        protected TMSBEngine _ParentEngine;
        /// <summary>
        /// When true, GetScriptQuanta rejects a script that has no '# Section' header or no
        /// "Execution Complete" text.
        /// </summary>
        protected bool _ScriptWasGeneratedByTMSB;

        public TMSBDVScriptReader(TMSBEngine parentEngine, bool scriptWasGeneratedByTMSB)
        {
            _ParentEngine = parentEngine;
            _ScriptWasGeneratedByTMSB = scriptWasGeneratedByTMSB;
            _ScriptPath = "";
        }

        public TMSBDVScriptReader(TMSBEngine parentEngine, bool scriptWasGeneratedByTMSB, string scriptPath)
            :this(parentEngine, scriptWasGeneratedByTMSB)
        {
            ScriptPath = scriptPath;
        }

        /// <summary>
        /// The finalizer only drops the engine reference; it releases no file handles.
        /// </summary>
        ~TMSBDVScriptReader()
        {
            _ParentEngine = null;
        }

        /// <summary>
        /// <para>This method interprets a Da Vinci script file produced by
        /// TMSBOptimized to separate the individual sections
        /// of the file and return them as an array of
        /// <see cref="T:ScriptQuantum"/> structures.</para>
        /// <para>TMSBOptimized 'inserts' comments
        /// into Da Vinci scripts so that the executing functions
        /// have an easier time of splitting up the script into
        /// more manageable chunks. By executing only part of
        /// a script, less memory is required to carry out the
        /// processing task. This is significant because
        /// each instance of Da Vinci can only use a maximum of
        /// 2GB of memory <em>in total</em>. For some very large
        /// source images, more memory is required to complete
        /// the processing task than can be allocated by 2GB.
        /// Splitting up the complete processing task into
        /// much smaller chunks will stop us from running out
        /// of memory.</para>
        /// </summary>
        /// <param name="maximumImageNumberInScript">The maximum image number referenced anywhere in the script.</param>
        /// <returns>
        /// An array of <see cref="T:ScriptQuantum"/> values representing the quanta of the script.
        /// </returns>
        /// <exception cref="T:System.IO.IOException">
        /// Thrown when the <see cref="P:GarvoVo.DaVinci.TMSBDVScriptReader.ScriptPath"/> is null,
        /// or when any errors have occurred while reading the file.
        /// </exception>
        public ScriptQuantum[] GetScriptQuanta(ref int maximumImageNumberInScript)
        {
            // Receives the quanta in the order their text appears in the file.
            ArrayList returnList = new ArrayList();
            FileStream myFile = null;
            
            try
            {
                myFile = new FileStream(
                    this.ScriptPath, FileMode.Open, FileAccess.Read);
                StreamReader sReader = new StreamReader(myFile);

                // Placeholder labels and numbers for any text before the first image header. That
                // leading quantum is reported as section and image "Initializing" with first and
                // last image number 0.
                string currentSectionName = "Initializing";
                string currentImageNumber = "0";
                string currentLastImageNumber = "0";
                string currentImageName = "Initializing";
                string previousSectionName = currentSectionName;
                string previousImageName = currentImageName;
                bool foundFirstSectionHeader = false;
                bool foundStartOfCurrentSection = false;
                bool foundEndOfFile = false;

                StringBuilder quantumBuilder = new StringBuilder();
                // rudimentaryReadState is set by headers and footers on the current line, and
                // currentScriptReadState still holds the previous line's state. Comparing the two
                // finds the line on which a header opens a block.
                ScriptReadState currentScriptReadState = ScriptReadState.Default;
                ScriptReadState rudimentaryReadState = ScriptReadState.Default;

                #region Regular expressions

                // The whole line must be "# Section '<name>'", with the name made only of letters,
                // digits, spaces, _, -, / and \.
                Regex generalSectionHeader = new Regex(
                    @"^# Section '[0-9A-Za-z _\-/\\]{1,2048}'$");
                Regex imageSectionHeader = new Regex(
                    @"^# Begin image number [0-9]{1,20}");
                Regex multiImageSectionHeader = new Regex(
                    @"^# Begin image numbers [0-9]{1,20} - [0-9]{1,20}");
                Regex imageSectionFooter = new Regex(
                    @"^# End image number [0-9]{1,20}");
                Regex multiImageSectionFooter = new Regex(
                    @"^# End image numbers [0-9]{1,20} - [0-9]{1,20}");
                Regex sectionName = new Regex(
                    @"^# ((Create the)|(Begin image))[^']{1,512}'[^']{1,2048}'");
                Regex locateSectionName = new Regex(
                    @"'[^']{1,2048}'");
                Regex scriptEnd = new Regex(
                    @"Execution Complete");
                // A single number must have a space on both sides, and the match keeps those
                // spaces; "# Begin image number 12 'X'" yields " 12 ".
                Regex singleImageNumber = new Regex(
                    @" [0-9]{1,20} ");
                Regex multiImageNumber = new Regex(
                    @"[0-9]{1,20} - [0-9]{1,20}");

                // readLine takes read("file" and writeLine takes write(target, "file".
                // matchFileName then pulls every double-quoted string out of those matched
                // fragments.
                Regex readLine = new Regex(@"read\(""[^""]{1,2048}""");
                Regex writeLine = new Regex(@"write\([^,]{1,512},[ ]{0,16}""[^""]{1,2048}""");

                Regex matchFileName = new Regex(@"""[^""]{1,2048}""");

                Regex[] allRegexes = new Regex[]
                {
                    generalSectionHeader, imageSectionHeader, multiImageSectionHeader,
                    imageSectionFooter, multiImageSectionFooter, sectionName, 
                    locateSectionName, scriptEnd, singleImageNumber,
                    multiImageNumber, readLine, writeLine, matchFileName
                };

                #endregion

                // File names referenced by the quantum being built; both lists are replaced with
                // new ones at each cut.
                ArrayList requiredImageList = new ArrayList();
                ArrayList outputImageList = new ArrayList();
                bool quantumAdded = false;

                while (!sReader.EndOfStream)
                {
                    string line = sReader.ReadLine();

                    // Matched anywhere in any line, so the text need not be on the script's last
                    // line.
                    if (scriptEnd.IsMatch(line)) { foundEndOfFile = true; }

                    //ignore any section headers once we've hit our first one
                    if (foundStartOfCurrentSection == false &&
                        generalSectionHeader.IsMatch(line))
                    {
                        MatchCollection sectionNameMatches =
                            locateSectionName.Matches(line);
                        if (sectionNameMatches.Count > 0)
                        {
                            
                            string matchedName =
                                sectionNameMatches[0].Value.Replace("'", "");
                            if (matchedName.Trim() != "")
                            {
                                currentSectionName = matchedName;
                                foundStartOfCurrentSection = true;
                                foundFirstSectionHeader = true;
                            }
                        }
                    }

                    // Keeps an "Unknown" image label from reaching a quantum when a section name
                    // is known, by using the section name in its place.
                    if (previousImageName == "Unknown" &&
                        previousSectionName != "Unknown")
                    {
                        previousImageName = previousSectionName;
                    }

                    //check for image set header
                    if (imageSectionHeader.IsMatch(line))
                    {
                        string matchedNumber =
                            GetImageNumberFromLine(
                            line, ref quantumBuilder, singleImageNumber);
                        if (matchedNumber != "Unknown")
                        {
                            currentLastImageNumber = matchedNumber;
                        }
                        rudimentaryReadState = ScriptReadState.Image;
                        quantumAdded = false;
                    }

                    //check for multiple image number set header
                    if (multiImageSectionHeader.IsMatch(line))
                    {
                        string matchedNumber =
                            GetImageNumberFromLine(
                            line, ref quantumBuilder, multiImageNumber);
                        if (matchedNumber != "Unknown")
                        {
                            currentLastImageNumber = matchedNumber;
                        }
                        rudimentaryReadState = ScriptReadState.MultiImage;
                        quantumAdded = false;
                    }

                    //get the image name
                    if (!quantumAdded && sectionName.IsMatch(line))
                    {
                        MatchCollection imageNameMatches =
                            locateSectionName.Matches(line);
                        if (imageNameMatches.Count > 0)
                        {
                            string matchedImageName =
                                imageNameMatches[0].Value.Replace("'", "");
                            if (matchedImageName.Trim() != "")
                            {
                                currentImageName = matchedImageName;
                                quantumAdded = true;
                            }
                        }
                    }

                    //check for image set footer
                    if (imageSectionFooter.IsMatch(line))
                    {
                        string matchedNumber =
                            GetImageNumberFromLine(
                            line, ref quantumBuilder,
                            singleImageNumber);
                        if (matchedNumber != "Unknown")
                        {
                            if (matchedNumber != currentImageNumber)
                            {
                                quantumBuilder.AppendLine(
                                    @"# Warning: the beginning of the script for image number(s) "
                                    + currentImageNumber
                                    + @" was detected, but the end of image number(s) "
                                    + matchedNumber
                                    + @" was detected instead. It is very likely that a script generation error has occurred.");
                            }
                        }
                        // Returning to Default lets the next begin header count as a state change
                        // and cut a new quantum.
                        rudimentaryReadState = ScriptReadState.Default;
                    }

                    //check for multiple image number set footer
                    if (multiImageSectionFooter.IsMatch(line))
                    {
                        string matchedNumber =
                            GetImageNumberFromLine(
                            line, ref quantumBuilder,
                            multiImageNumber);
                        if (matchedNumber != "Unknown")
                        {
                            if (matchedNumber != currentImageNumber)
                            {
                                quantumBuilder.AppendLine(
                                    @"# Warning: the beginning of the script for image number(s) "
                                    + currentImageNumber
                                    + @" was detected, but the end of image number(s) "
                                    + matchedNumber
                                    + @" was detected instead. It is very likely that a script generation error has occurred.");
                            }
                        }
                        rudimentaryReadState = ScriptReadState.Default;
                    }

                    //count read statements
                    this.UpdateReferencedImageList(
                        ref requiredImageList,
                        readLine, matchFileName, line);
                    this.UpdateReferencedImageList(
                        ref outputImageList,
                        writeLine, matchFileName, line);
                    
                    //take some action when we finish a section
                    bool shouldAdd = false;
                    // A cut happens only on entering Image or MultiImage from a different state.
                    // Default to Image cuts and Image to MultiImage cuts, but two Image headers
                    // with no footer between them stay in one quantum.
                    if (currentScriptReadState != rudimentaryReadState &&
                        rudimentaryReadState != ScriptReadState.Default)
                    {
                        shouldAdd = true;
                    }
                    currentScriptReadState = rudimentaryReadState;
                    if (shouldAdd)
                    {
                        // The quantum being closed is labelled with the values saved at the
                        // previous cut, not with the header just read; the header's own values are
                        // moved in below.
                        AddCurrentQuantum(
                            ref returnList, ref quantumBuilder,
                            previousSectionName, currentImageNumber,
                            previousImageName, ref requiredImageList, 
                            ref outputImageList, ref maximumImageNumberInScript
                            );

                        previousSectionName = currentSectionName;
                        // Header numbers become the new quantum's number only here, so the footer
                        // check above compares against the header that opened the block.
                        currentImageNumber = currentLastImageNumber;
                        
                        previousImageName = currentImageName;
                        quantumAdded = false;
                        foundStartOfCurrentSection = false;
                        requiredImageList = new ArrayList();
                        outputImageList = new ArrayList();
                    }

                    //append this line to the current script
                    quantumBuilder.AppendLine(line);
                }

                // Reached only when reading succeeds; on an exception the catch below closes the
                // file.
                sReader.Close();
                myFile.Close();

                //add the last section to the script no matter what
                if (quantumBuilder.Length > 0)
                {
                    AddCurrentQuantum(
                        ref returnList, ref quantumBuilder,
                        previousSectionName, currentImageNumber,
                        previousImageName, ref requiredImageList,
                        ref outputImageList, ref maximumImageNumberInScript);

                    quantumAdded = false;
                }

                // These checks run after all reading; because they throw inside the try, the
                // caller receives them as IOException messages.
                if (this._ScriptWasGeneratedByTMSB && (!foundFirstSectionHeader))
                {
                    throw new Exception(
                        "No section headers could be located in the script file '" + this.ScriptPath + "'. This indicates that the script was not generated correctly, and it will not be processed."
                        );
                }
                if (this._ScriptWasGeneratedByTMSB && (!foundEndOfFile))
                {
                    throw new Exception(
                        "An end marker could not be located in the script file '" + this.ScriptPath + "'. This indicates that the script was not generated correctly, and it will not be processed."
                        );
                }
            }
            catch (Exception ex)
            {
                if (myFile != null)
                {
                    myFile.Close();
                }
                // Every failure, including open errors and the checks above, is rethrown as an
                // IOException that carries only the message text of the original exception.
                throw new IOException(
                    "An error occurred while re-reading the script '" + this.ScriptPath +
                    "' for execution. The error description was '" + ex.Message + "'.");
            }

            // ToArray with the element type turns the untyped list into a ScriptQuantum[].
            return (ScriptQuantum[])returnList.ToArray(
                new ScriptQuantum().GetType());
        }

        /// <summary>
        /// Adds each distinct file name found on the line to the list. For the line read("a.tif")
        /// the readLine match is read("a.tif" and "a.tif" becomes a.tif once the quotes are
        /// stripped. The list is passed by ref but is only added to, never replaced.
        /// </summary>
        protected void UpdateReferencedImageList(
            ref ArrayList referencedImageList,
            Regex lineMatchRex, Regex nameMatchRex,
            string currentLine)
        {
            if (lineMatchRex.IsMatch(currentLine))
            {
                MatchCollection lineMatches = 
                    lineMatchRex.Matches(currentLine);
                foreach (Match lineMatch in lineMatches)
                {
                    string line = lineMatch.Value;
                    MatchCollection identifierMatches =
                        nameMatchRex.Matches(line);
                    foreach (Match identifierMatch in identifierMatches)
                    {
                        string match =
                            identifierMatch.Value.Replace("\"", "");
                        // The Contains check is exact and case-sensitive, so "A.tif" and "a.tif"
                        // are both kept.
                        if (!referencedImageList.Contains(match))
                        {
                            referencedImageList.Add(match);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Builds one quantum from the buffered body and its labels, appends it to quantaList,
        /// raises maximumImageNumberInScript where needed and replaces qBuilder with an empty
        /// buffer. requiredImageList and outputImageList are sorted in place.
        /// </summary>
        protected void AddCurrentQuantum(
            ref ArrayList quantaList, ref StringBuilder qBuilder,
            string currentSectionName, string currentImageNumber,
            string currentImageName, ref ArrayList requiredImageList,
            ref ArrayList outputImageList, ref int maximumImageNumberInScript)
        {
            int firstImageNumber = 0;
            int lastImageNumber = 0;

            #region Obtain the first and last image numbers

            // Reads every digit run in the stored number text. " 12 " gives first = last = 12, "3
            // - 7" gives first 3 and last 7, and "0" gives 0 and 0.
            Regex discoverNumber = new System.Text.RegularExpressions.Regex("[0-9]{1,20}");
            MatchCollection numberMatches =
                discoverNumber.Matches(currentImageNumber);
            if (numberMatches.Count > 0)
            {
                if (numberMatches.Count == 1)
                {
                    firstImageNumber = FormatConverter.StringToInt(numberMatches[0].Value);
                    lastImageNumber = firstImageNumber;
                }
                else
                {
                    firstImageNumber = FormatConverter.StringToInt(numberMatches[0].Value);
                    if (numberMatches.Count == 2)
                    {
                        lastImageNumber = FormatConverter.StringToInt(numberMatches[1].Value);
                    }
                    else
                    {
                        ArrayList allNumbers = new ArrayList();
                        for (int i = 1; i < numberMatches.Count; i++)
                        {
                            allNumbers.Add(numberMatches[i].Value);
                        }
                        allNumbers.Sort();
                        lastImageNumber = FormatConverter.StringToInt(allNumbers[allNumbers.Count - 1].ToString());
                    }
                }
            }
            
            // The maximum is only ever raised, so the value the caller passes in acts as a floor.
            if (lastImageNumber > maximumImageNumberInScript)
            {
                maximumImageNumberInScript = lastImageNumber;
            }
            if (firstImageNumber > maximumImageNumberInScript)
            {
                maximumImageNumberInScript = firstImageNumber;
            }

            #endregion

            // The layout is the engine header, then "# Section:", "# Image:", "# First Image
            // Number:" and "# Last Image Number:" comment lines, then one sorted "# Requires:" or
            // "# Output:" line per file name, then the body between log marker printf calls.
            StringBuilder builder = new StringBuilder();
            builder.Append(this._ParentEngine.GetDaVinciScriptHeader());
            builder.Append(Environment.NewLine);
            builder.Append(@"# Section: ");
            builder.Append(currentSectionName);
            builder.Append(Environment.NewLine);
            builder.Append(@"# Image: ");
            builder.Append(currentImageName);
            builder.Append(Environment.NewLine);
            builder.Append(@"# First Image Number: ");
            builder.Append(firstImageNumber.ToString());
            builder.Append(Environment.NewLine);
            builder.Append(@"# Last Image Number: ");
            builder.Append(lastImageNumber.ToString());
            builder.Append(Environment.NewLine);

            if (requiredImageList.Count > 0)
            {
                requiredImageList.Sort();
                foreach (string requiredImage in requiredImageList)
                {
                    builder.Append(@"# Requires: ");
                    builder.Append(requiredImage);
                    builder.Append(Environment.NewLine);
                }
            }

            if (outputImageList.Count > 0)
            {
                outputImageList.Sort();
                foreach (string outputImage in outputImageList)
                {
                    builder.Append(@"# Output: ");
                    builder.Append(outputImage);
                    builder.Append(Environment.NewLine);
                }
            }

            // The body is enclosed by two start markers and followed by the end marker; the texts
            // match LogMarkerText and LogEndMarkerText.
            builder.AppendLine(@"printf(""TMSB Log Parse Marker\n"")");
            
            builder.Append(qBuilder.ToString());

            builder.AppendLine(@"printf(""TMSB Log Parse Marker\n"")");
            builder.AppendLine(@"printf(""TMSB Log Parse Marker - End\n"")");
            string scriptText = builder.ToString();

            // The built text always contains the literal comment lines and markers, so a quantum
            // is stored even when qBuilder was empty, as happens when the file begins with an
            // image header.
            if (scriptText.Trim() != "")
            {
                ScriptQuantum quantum = new ScriptQuantum();
                quantum.Executed = false;
                quantum.ScriptText = scriptText;
                quantum.SectionName = currentSectionName;
                quantum.FirstImageNumber = firstImageNumber;
                quantum.LastImageNumber = lastImageNumber;
                // Counts the images in the inclusive range: first 3 and last 7 give 7 - 2 = 5, a
                // single image 5 gives 5 - 4 = 1, and 0 and 0 give 0.
                quantum.TotalImages = lastImageNumber - Math.Max(0, firstImageNumber - 1);
                quantum.ImageName = currentImageName;
                quantum.RequiredImages = (string[])requiredImageList.ToArray("".GetType());
                quantum.OutputImages = (string[])outputImageList.ToArray("".GetType());
                quantaList.Add(quantum);
            }

            // Because qBuilder is passed by ref, this replaces the caller's buffer, so the next
            // lines start a fresh body.
            qBuilder = new StringBuilder();
        }

        /// <summary>
        /// Returns the single number match as text, or "Unknown" when there are no matches or
        /// several, adding a warning comment to the buffer when the flag allows it.
        /// </summary>
        protected string GetImageNumberFromLine(
            string currentLine, ref StringBuilder qBuilder,
            Regex imageNumberRex)
        {
            string tempLine = currentLine;
            Regex locateSectionName = new System.Text.RegularExpressions.Regex(
                @"'[^']{1,2048}'");
            // Quoted names are removed first so that digits inside a name do not count: "# Begin
            // image number 12 'Band 3 '" becomes "# Begin image number 12 ", leaving only " 12 ".
            tempLine = locateSectionName.Replace(tempLine, "");
            MatchCollection numberMatches =
                imageNumberRex.Matches(tempLine);
            string returnNumber = "Unknown";
            if (numberMatches.Count == 0)
            {
                returnNumber = "Unknown";
                if (_WriteWarningsToSplitScripts)
                {
                    qBuilder.AppendLine(@"# Warning: unable to determine the image number(s) correctly from the preceeding line - no matches found.");
                }
            }
            else if (numberMatches.Count > 1)
            {
                returnNumber = "Unknown";
                if (_WriteWarningsToSplitScripts)
                {
                    qBuilder.AppendLine(@"# Warning: unable to determine the image number(s) correctly from the preceeding line - " + numberMatches.Count.ToString() + @" matches found.");
                }
            }
            else
            {
                returnNumber = numberMatches[0].Value;
            }

            return returnNumber;
        }

        /// <summary>
        /// Produces a one-line text summary of a quantum's labels and numbers; it does not include
        /// the script text or the file lists.
        /// </summary>
        public static string GetQuantumDescriptionString(ScriptQuantum quantum)
        {
            StringBuilder returnStr = new StringBuilder();
            returnStr.Append("Section Name: '");
            returnStr.Append(quantum.SectionName);
            returnStr.Append(@"'");
            returnStr.Append(@", Image Name: '");
            returnStr.Append(quantum.ImageName);
            returnStr.Append(@"', First Image Number: ");
            returnStr.Append(quantum.FirstImageNumber.ToString());
            returnStr.Append(@", Last Image Number: ");
            returnStr.Append(quantum.LastImageNumber.ToString());
            returnStr.Append(@", Total Images: ");
            returnStr.Append(quantum.TotalImages.ToString());
            return returnStr.ToString();
        }
    }
}
