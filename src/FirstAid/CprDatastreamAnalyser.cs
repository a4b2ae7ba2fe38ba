/*
 * Turns the raw depth recording into compression peaks. ProcessDatastream runs a fixed pipeline on
 * each call: clear all state, parse the samples (or an override TextAsset), smooth them with a
 * moving average, and flag each smoothed sample as above, below or inside a band around a rolling
 * mean. It then merges runs of equal flags into ranges and takes the middle of each neutral range
 * that sits between a maxima range and a minima range as a peak. Each step reads fields the
 * previous step filled, so the order matters. The returned list is the internal _centerPeaks,
 * which the next call clears.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.IO;
using WelmeLin.Logs;

namespace WelmeLin.FirstAid
{
    [Serializable]
    public class ParsedCprData
    {
        public float Value;
        public long Ticks;

        public ParsedCprData(float value, long ticks)
        {
            Value = value;
            Ticks = ticks;
        }
    }

    /// <summary>
    /// IsMaxima is true when the neutral range lies after a range flagged above the band and before
    /// one flagged below it. Index is a smoothed-data index, while OriginalValue and Ticks come
    /// from the aligned raw sample.
    /// </summary>
    [Serializable]
    public class Peak
    {
        public float OriginalValue;
        public float SmoothedValue;
        public int Index;
        public bool IsMaxima;
        public long Ticks;

        public Peak(float originalValue, float smoothedValue, int index, long ticks, bool isMaxima)
        {
            OriginalValue = originalValue;
            SmoothedValue = smoothedValue;
            Index = index;
            Ticks = ticks;
            IsMaxima = isMaxima;
        }
    }

    public class CprDatastreamAnalyser : MonoBehaviour
    {
        // File Overrides
        [SerializeField]
        private TextAsset _overrideDatastream;

        [SerializeField]
        private bool _writeOutputsToFile;

        // Constants
        private readonly int _signalNoneValue = 0;
        /// <summary>
        /// Ranges are rebuilt from _signals on every call.
        /// </summary>
        private readonly List<SignalRange> _signalRanges = new List<SignalRange>();

        // Signal Settings
        private int _lag = 10;
        /// <summary>
        /// The window holds _lag samples. _threshold is compared to the window's standard deviation
        /// itself, not to a multiple of it. With _influence 1, flagged samples enter the window
        /// unchanged.
        /// </summary>
        private float _threshold = 2.5f;
        private float _influence = 1.0f;

        // Current generated outputs
        private List<int> _signals = new List<int>();
        private List<float> _filteredY = new List<float>();
        private List<float> _avgFilter = new List<float>();
        private List<float> _stdFilter = new List<float>();
        private int _signalMaximaValue = 100;
        private int _signalMinimaValue = -100;
        /// <summary>
        /// The smoothing window width. Half of it (10) is the offset between smoothed and raw
        /// indices.
        /// </summary>
        private int _smoothingAmount = 20;
        private List<ParsedCprData> _datastream = new List<ParsedCprData>();
        private List<float> _smoothedDatastream = new List<float>();
        private List<Peak> _centerPeaks = new List<Peak>();
        /// <summary>
        /// Number of maxima peaks from the most recent ProcessDatastream call.
        /// </summary>
        [HideInInspector]
        public int TotalCurrentCompressions;

        public List<Peak> ProcessDatastream(List<CprData> rawDatastream)
        {
            // Clearing first makes each call analyse the whole stream from scratch, so results
            // from the counter's repeated calls never accumulate.
            ClearAllData();

            LoadDataStream(rawDatastream);

            // Ticks are left out of smoothing and recovered later through raw indices.
            _smoothedDatastream = SmoothData(_datastream.Select(d => d.Value).ToList(), _smoothingAmount);

            FindSignals(_smoothedDatastream);

            GroupSignalRanges();

            SaveCompressionPeaks();

            CountCurrentCompressions();

            WriteDataToFile();

            return _centerPeaks;
        }

        private void ClearAllData()
        {
            _centerPeaks.Clear();
            _signalRanges.Clear();
            _datastream.Clear();
            _smoothedDatastream.Clear();
            _signals.Clear();
            _filteredY.Clear();
            _avgFilter.Clear();
            _stdFilter.Clear();
            TotalCurrentCompressions = 0;
        }

        private void LoadDataStream(List<CprData> rawDatastream)
        {
            if(_overrideDatastream == null)
            {
                for (var i = 0; i < rawDatastream.Count; i++)
                {
                    _datastream.Add(new ParsedCprData(float.Parse(rawDatastream[i].Value, System.Globalization.CultureInfo.InvariantCulture), rawDatastream[i].Ticks));
                }
            }
            else
            {
                LogManager.Log("Loading from existing CPR data stream... " + _overrideDatastream.name);

                // Removing carriage returns keeps Windows line endings from reaching int.Parse. A
                // line that is not an integer makes int.Parse throw and aborts the call.
                var rawData = _overrideDatastream.text.Replace("\r", String.Empty);
                // Override files hold one integer per line; blank lines, such as a trailing
                // newline, are skipped.
                var rawDatastreamInt = rawData.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                long startTicks = 0;
                foreach (var tick in rawDatastreamInt)
                {
                    _datastream.Add(new ParsedCprData(tick, startTicks));
                    startTicks += 110292; // Fixed tick interval between recorded samples
                }
            }
        }

        private List<float> SmoothData(List<float> originalData, int windowSize)
        {
            List<float> result = new List<float>();
            // Output is shorter than the input by about windowSize, so smoothed index i lines up
            // with raw index i + windowSize/2, not i. Peaks read _datastream at that raw index.
            for (int i = windowSize / 2; i < originalData.Count - (windowSize / 2); i++)
            {
                float sum = 0;

                // With a window of 20 and 100 samples, i runs from 10 to 89 and gives 80 outputs.
                // Each output averages originalData[i-10..i+9], which is 20 values. An input
                // shorter than the window gives an empty list.
                for (int k = -windowSize / 2; k < windowSize / 2; k++)
                {
                    sum += originalData[i + k];
                }
                
                result.Add(sum / windowSize);
            }
            return result;
        }

        /// <summary>
        /// Detects maxima and minima signals in the input using a moving average and standard deviation
        /// </summary>
        public List<int> FindSignals(List<float> input)
        {
            // Returning early leaves _signals empty from ClearAllData, so no ranges or peaks
            // result.
            if (input.Count <= _lag + 2)
            {
                return new List<int>();
            }

            _signals = CreateNewIntListWithZeroValues(input.Count);
            _filteredY = new List<float>(input);
            _avgFilter = CreateNewFloatListWithZeroValues(input.Count);
            _stdFilter = CreateNewFloatListWithZeroValues(input.Count);

            // The seed window is input[0.._lag-1], which is 10 values, and its stats are stored at
            // index _lag. Earlier filter entries stay 0, and index _lag itself is never flagged
            // because the loop starts after it.
            List<float> subIArray = CreateNewFloatListFromRange(input, 0, _lag - 1);

            _avgFilter[_lag] = GetMean(subIArray);
            _stdFilter[_lag] = GetStandardDeviation(subIArray);

            for (int i = _lag + 1; i < input.Count; i++)
            {
                // Filtered: in a noisy window, only a sample outside the band of mean plus or minus deviation
                if (_stdFilter[i - 1] > _threshold && Mathf.Abs(input[i] - _avgFilter[i - 1]) > _stdFilter[i - 1])
                {
                    // Example: previous mean 50 and deviation 3 (above 2.5). A sample of 54
                    // differs by 4 and is flagged as maxima, while 52 is not flagged.
                    if (input[i] > _avgFilter[i - 1])
                    {
                        _signals[i] = _signalMaximaValue;
                    }
                    else
                    {
                        _signals[i] = _signalMinimaValue;
                    }

                    // With _influence 1.0 this equals input[i].
                    _filteredY[i] = _influence * input[i] + (1 - _influence) * _filteredY[i - 1];                    
                }
                // Unfiltered
                else
                {
                    _signals[i] = _signalNoneValue;
                    _filteredY[i] = input[i];                    
                }

                // This window spans i-_lag..i inclusive, which is 11 values, one more than the
                // seed window.
                List<float> subArray = CreateNewFloatListFromRange(_filteredY, (i - _lag), i);

                _avgFilter[i] = GetMean(subArray);

                _stdFilter[i] = GetStandardDeviation(subArray);
            }

            return _signals;
        }

        private List<float> CreateNewFloatListFromRange(List<float> input, int beginIndex, int endIndex)
        {
            // endIndex is inclusive.
            return input.GetRange(beginIndex, endIndex - beginIndex + 1);
        }

        private List<int> CreateNewIntListWithZeroValues(int size)
        {
            var output = new List<int>();

            for (int i = 0; i < size; i++)
            {
                output.Add(0);
            }

            return output;
        }

        private List<float> CreateNewFloatListWithZeroValues(int size)
        {
            var output = new List<float>();

            for (int i = 0; i < size; i++)
            {
                output.Add(0.0f);
            }

            return output;
        }

        private float GetMean(List<float> values)
        {
            return values.Average();
        }

        private float GetStandardDeviation(List<float> values)
        {
            float ret = 0;

            // Divides by count minus one, giving the sample standard deviation.
            if (values.Count() > 0)
            {
                //Compute the Average      
                float avg = GetMean(values);

                //Perform the Sum of (value-avg)^2
                float sum = values.Sum(d => Mathf.Pow(d - avg, 2));

                //Put it all together      
                ret = Mathf.Sqrt((sum) / (values.Count() - 1));
            }

            return ret;
        }

        private void GroupSignalRanges()
        {
            // Walking backwards means each comparison sees the left neighbour before it could be
            // cleared. Flags +100,-100,+100 become +100,0,0, whereas a forward pass would give
            // +100,0,+100. Clearing the later sample inserts a neutral gap, so a direct flip still
            // yields a None range that can hold a peak.
            for (int i = _signals.Count - 1; i > 0; i--)
            {
                if (_signals[i - 1] == _signalMaximaValue && _signals[i] == _signalMinimaValue)
                {
                    _signals[i] = _signalNoneValue;
                }
                else if (_signals[i - 1] == _signalMinimaValue && _signals[i] == _signalMaximaValue)
                {
                    _signals[i] = _signalNoneValue;
                }
            }

            _signalRanges.Clear();

            for (int i = 0; i < _signals.Count; i++)
            {
                if (i == 0 || _signals[i - 1] != _signals[i])
                {
                    var range = new SignalRange();
                    range.StartIndex = i;
                    // This end is provisional and is replaced when the run ends.
                    range.EndIndex = _signals.Count - 1;

                    if (_signals[i] == _signalNoneValue)
                        range.Type = SignalRange.SignalType.None;
                    else if (_signals[i] == _signalMinimaValue)
                        range.Type = SignalRange.SignalType.Minima;
                    else if (_signals[i] == _signalMaximaValue)
                        range.Type = SignalRange.SignalType.Maxima;

                    _signalRanges.Add(range);
                }
                // The current range closes at the last index of its run. Flags 0,0,100,100,0 give
                // None 0..1, Maxima 2..3 and None 4..4.
                if (i == _signals.Count - 1 || _signals[i + 1] != _signals[i])
                {
                    // SignalRange is a class, so changing range updates the element stored in the
                    // list.
                    var range = _signalRanges[_signalRanges.Count - 1];
                    range.EndIndex = i;
                }
            }
        }

        private void SaveCompressionPeaks()
        {
            for (var i = 0; i < _signalRanges.Count; i++)
            {
                if(_signalRanges[i].Type == SignalRange.SignalType.None)
                {
                    // The first and last ranges lack a neighbour on one side, so they never yield
                    // a peak.
                    bool isItemAtStartOrEnd = i == 0 || i == _signalRanges.Count - 1;
                    // Look for maximas
                    if (!isItemAtStartOrEnd && _signalRanges[i - 1].Type == SignalRange.SignalType.Maxima && _signalRanges[i + 1].Type == SignalRange.SignalType.Minima)
                    {
                        // MiddleIndex is a smoothed index, and adding _smoothingAmount / 2 maps it
                        // to the raw sample under the smoothing alignment. A range of 30..35 has
                        // middle 32, which maps to raw index 42.
                        var ticks = _datastream[_signalRanges[i].MiddleIndex + _smoothingAmount / 2].Ticks;
                        _centerPeaks.Add(new Peak(_datastream[_signalRanges[i].MiddleIndex + _smoothingAmount / 2].Value, _smoothedDatastream[_signalRanges[i].MiddleIndex], _signalRanges[i].MiddleIndex, ticks, true));
                    }

                    // Look for minimas
                    if (!isItemAtStartOrEnd && _signalRanges[i - 1].Type == SignalRange.SignalType.Minima && _signalRanges[i + 1].Type == SignalRange.SignalType.Maxima)
                    {
                        var ticks = _datastream[_signalRanges[i].MiddleIndex + _smoothingAmount / 2].Ticks;
                        _centerPeaks.Add(new Peak(_datastream[_signalRanges[i].MiddleIndex + _smoothingAmount / 2].Value, _smoothedDatastream[_signalRanges[i].MiddleIndex], _signalRanges[i].MiddleIndex, ticks, false));
                    }
                }
            }
        }

        private void CountCurrentCompressions()
        {
            TotalCurrentCompressions = _centerPeaks.Count(peak => peak.IsMaxima);
        }

        private void WriteDataToFile()
        {
            if (_writeOutputsToFile == false)
                return;
        }

        private void WriteDataToFile(List<float> dataList, string outputFileName)
        {
            // The path is relative to the process working directory, with one ToString value per
            // line.
            StreamWriter outputFile = new StreamWriter("Assets/Resources/" + outputFileName + ".txt");
            foreach (var item in dataList)
            {
                outputFile.WriteLine(item.ToString());
            }
            outputFile.Close();
        }

        public class SignalRange
        {
            public int StartIndex;
            public int EndIndex;
            public SignalType Type = SignalType.None;

            /// <summary>
            /// Rounds down: a range of 30..35 gives 30 + 2.5 = 32.5, floored to 32. A one-sample
            /// range gives its own index.
            /// </summary>
            public int MiddleIndex => Mathf.FloorToInt(StartIndex + ((EndIndex - StartIndex) / 2f));

            public enum SignalType
            {
                Maxima,
                Minima,
                None
            }
        }
    }
}
