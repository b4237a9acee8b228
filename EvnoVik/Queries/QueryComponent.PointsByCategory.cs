using System;
using System.Collections.Generic;
using System.Linq;

namespace EvnoVik.Queries
{
    /// <summary>
    /// Querys stored components within an audiometry document.
    /// All comparisons are made using member data exclusively and do not
    /// perform GUID lookups with an index of the referenced objects
    /// </summary>
    public static partial class QueryComponent
    {
        /// <summary>
        /// Extract a grouped result set containing one record conforming to specified preferences for each of the frequencies requested
        /// </summary>
        /// <param name="test">Pure tone test containing 1 or more conditions</param>
        /// <param name="testCondition">Conditions under which tone points are grouped</param>
        /// <param name="blackSymbol">True when blacked symbol is expected, false for white symbol; defaults to false</param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetPointsByCategoryAndFrequency(
            PureToneDataPureToneTest test, AudMeasConditionsRecord testCondition, int frequency, bool allowMaskUnmaskCoexist, 
            bool blackSymbol = false
            )
        {
            // Null rather than an empty sequence is returned here, so callers must use
            // null-conditional access.
            if ( testCondition == null || test == null )
            {
                return null;
            }
            // ret stays null for any test type, signal output or hearing condition not handled
            // below. Whatever ret ends up as is sorted by CreationIndex descending on return,
            // replacing any earlier ordering; CreationIndex 3, 7, 5 comes back as 7, 5, 3, so the
            // newest point is first.
            IEnumerable<AudTonePointRecord> ret = null;

            // Decides whether black and hollow symbols are split by the per-point UsingBlackSymbol
            // result.
            bool useBlack = GetUseBlackSfWithLetterFromTest(test);
            string interleaveType = "";
            if (IsMCLUCLTinn(test, out interleaveType))
            {
                // When using black symbol feature, the black symbols will be displayed base on the CondCode instead

                if (useBlack)
                {
                    // Only EarSide and ApplyBilateralLogic of testCondition are used here. Signal
                    // output, masking and hearing condition are not filtered. True selects
                    // bilateral conditions only; false selects non-bilateral ones only.
                    IEnumerable<AudTonePointRecord> allPoints = GetAllPointsByCategoryAndFrequency(test, testCondition.EarSide, testCondition.ApplyBilateralLogic, frequency); // Look for the current EarSide points only
                    ret = allPoints?.Where(
                            i =>
                            {
                                return i.UsingBlackSymbol(test.TestType)
                                    == blackSymbol;
                            });      // Determine the blacked or un-blacked points
                }
                else
                {
                    // The ordering applied here is replaced by the CreationIndex sort on return.
                    // All points share one frequency, so nothing is lost.
                    ret = OrderByFrequencyThenByCreationIndex(GetOneSidePointsFromPureToneTest(test, testCondition.EarSide, true).Where(i => i.StimulusFrequency == frequency
                                                                            && i.UsingBlackSymbol(test.TestType) == blackSymbol));
                }
            }
            else
            {
                // Test types other than Ten and Pure leave ret null.
                switch (test.TestType)
                {
                    case AudTestType.Ten:
                        // Since we do not know whether the points are stored under AirConductor or InsertPhone we need to check under both SignalOutputTypeDevice values
                        IEnumerable<AudTonePointRecord> airPoints = GetAllPointsByCategoryAndFrequency(test, testCondition.EarSide, SignalOutputTypeDevice.AirConductor, frequency); // Look for the current EarSide points only for AirConductor type
                        IEnumerable<AudTonePointRecord> inserPhonePoints = GetAllPointsByCategoryAndFrequency(test, testCondition.EarSide, SignalOutputTypeDevice.InsertPhone, frequency); // InsertPhone type
                        // A null from either call means that output has no points for this ear at
                        // any frequency. Both are joined only when both exist; otherwise the
                        // non-null one is used, and ret is null only when neither output has
                        // points.
                        if (airPoints != null && inserPhonePoints != null)
                        {
                            ret = airPoints.Concat(inserPhonePoints);
                        }
                        else if(inserPhonePoints != null)
                        {
                            ret = inserPhonePoints;
                        }
                        else
                        {
                            ret = airPoints;
                        }
                        break;
                    case AudTestType.Pure:
                        // Search condition category                                
                        if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.AirConductor ||
                            testCondition.StimulusSignalOutput == SignalOutputTypeDevice.InsertPhone)
                        {
                            // Without coexistence only points whose condition Masked equals
                            // testCondition.Masked are returned. With it, masked and unmasked
                            // points are mixed.
                            if (!allowMaskUnmaskCoexist)
                            {
                                // The Pure Tone masking value was set so supply the correct setting
                                IEnumerable<AudTonePointRecord> pureAirPoints = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, SignalOutputTypeDevice.AirConductor, testCondition.Masked, null, null, frequency); // Look for the current EarSide points only for AirConductor type
                                IEnumerable<AudTonePointRecord> pureInsertPhonePoints = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, SignalOutputTypeDevice.InsertPhone, testCondition.Masked, null, null, frequency); // InsertPhone type
                                if (pureAirPoints != null && pureInsertPhonePoints != null)
                                {
                                    ret = pureAirPoints.Concat(pureInsertPhonePoints);
                                }
                                else if (pureInsertPhonePoints != null)
                                {
                                    ret = pureInsertPhonePoints;
                                }
                                else
                                {
                                    ret = pureAirPoints;
                                }
                            }
                            else
                            {
                                // Coexisting support allows for any/all of the points (mask or unmask) from any tone point types to be retrieved
                                IEnumerable<AudTonePointRecord> pureAirPoints = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, SignalOutputTypeDevice.AirConductor, null, null, null, frequency); // Look for the current EarSide points only for AirConductor type
                                IEnumerable<AudTonePointRecord> pureInsertPhonePoints = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, SignalOutputTypeDevice.InsertPhone, null, null, null, frequency); // InsertPhone type
                                if (pureAirPoints != null && pureInsertPhonePoints != null)
                                {
                                    ret = pureAirPoints.Concat(pureInsertPhonePoints);
                                }
                                else if (pureInsertPhonePoints != null)
                                {
                                    ret = pureInsertPhonePoints;
                                }
                                else
                                {
                                    ret = pureAirPoints;
                                }
                            }                            
                        }
                        else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductor)
                        {
                            // The masked filter is applied only when masked and unmasked bone
                            // points may not coexist.
                            if (!allowMaskUnmaskCoexist)
                            {                                
                                ret = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, null, null, frequency);
                            }
                            else
                            {
                                // Coexisting support allows for any/all of the points (mask or unmask) from any tone point types to be retrieved
                                ret = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, testCondition.StimulusSignalOutput, null, null, null, frequency);
                            }
                        }
                        else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.BoneConductorForehead)
                        {
                            // Forehead bone points are always filtered by testCondition.Masked,
                            // whatever allowMaskUnmaskCoexist says.
                            ret = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, null, null, frequency);
                        }
                        else if (testCondition.StimulusSignalOutput == SignalOutputTypeDevice.FreeField)
                        {
                            // Audiometry condition point collection has been established, continue with decision performed for the hearing condition
                            if (testCondition.HearingCondition == HearingConditionDevice.Aided
                                || testCondition.HearingCondition == HearingConditionDevice.Aided2
                                || testCondition.HearingCondition == HearingConditionDevice.CochlearImplant
                                || testCondition.HearingCondition == HearingConditionDevice.CochlearImplant2
                                || testCondition.HearingCondition == HearingConditionDevice.BA
                                || testCondition.HearingCondition == HearingConditionDevice.BA2
                                || testCondition.HearingCondition == HearingConditionDevice.Unaided)

                            {
                                List<AudTonePointRecord> blackUnmasked = new List<AudTonePointRecord>();
                                IEnumerable<AudTonePointRecord> available = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition, null, frequency);
                                // If available is null the empty list created above is kept, so
                                // blackUnmasked is never null.
                                blackUnmasked = available?.Where(p => { return p.UsingBlackSymbol(test.TestType); })?.ToList() ?? blackUnmasked;
                                // Contains uses the record's default equality, so whiteUnmasked is
                                // available minus the black points. When available is null it
                                // falls back to blackUnmasked, which is then still the empty list,
                                // so whiteUnmasked is never null.
                                List<AudTonePointRecord> whiteUnmasked = available?.Where(p => { return !blackUnmasked.Contains(p); })?.ToList() ?? blackUnmasked;                                

                                // It's the bilateral unmasked points that we need so make the call accordingly
                                List<AudTonePointRecord> bilUnmasked = GetAllPointsByCategoryAndFrequencyInWorking(test, testCondition.EarSide, testCondition.StimulusSignalOutput, testCondition.Masked, testCondition.HearingCondition, true, frequency)?.ToList();

                                // If measurement is masked no blackSymbol is available
                                if (testCondition.Masked)
                                {
                                    // A masked condition has no black variant, so every available
                                    // point is returned regardless of blackSymbol.
                                    ret = available;
                                }
                                else if (blackSymbol)
                                {   // Landing in this block means that the black symbols were requested
                                    if (useBlack)           // Make sure the black symbol feature is turned on
                                    {
                                        // bilUnmasked holds only points from conditions with
                                        // ApplyBilateralLogic set, and may be null when there are
                                        // none, so ret can be null here.
                                        ret = testCondition.ApplyBilateralLogic ? bilUnmasked : blackUnmasked;
                                    }
                                    else
                                    {
                                        // Fusion test does not set a bilateral flag, therefore it could be either bilateral with 
                                        // extra measurements assigned under the console, Test Ear or a dichotic measurement that's
                                        // not bilateral so we always confirm that the list exists
                                        if (blackUnmasked.Any() && bilUnmasked != null && bilUnmasked.Any())
                                        {
                                            // Both lists are non-empty, so they are joined. For
                                            // example, 2 black points and 1 bilateral point give 3
                                            // points, which the final sort interleaves by
                                            // CreationIndex.
                                            ret = blackUnmasked.Concat(bilUnmasked);
                                        }
                                        else if (blackUnmasked.Any())
                                        {
                                            ret = blackUnmasked;
                                        }
                                        else
                                        {
                                            // Reached when blackUnmasked is empty, so ret is the
                                            // bilateral list, which may be null or empty.
                                            ret = bilUnmasked;
                                        }
                                    }
                                }
                                else
                                {
                                    // Landing in this block means that the points colored white were requested
                                    ret = whiteUnmasked;
                                }
                            }
                        }
                        // Signal outputs other than air, insert, bone, forehead bone and free
                        // field, and free field with an unlisted hearing condition, leave ret
                        // null.
                        break;
                }
            }
            
            // Re-order the results so that the results visually match the order displayed on the original device as it was measured
            return ret?.OrderByDescending(i => i.CreationIndex);
        }

        /// <summary>
        /// Return all points in a data record for the selected category
        /// Results are not sorted by frequency and are unfiltered by other properties
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="frequency">Frequency being queried</param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, int frequency)
        {            
            // With every filter null only non-bilateral conditions of this ear are searched.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, null, null, null, null, frequency);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, bool? bilateral, int frequency)
        {
            // Null and false both select non-bilateral conditions; only true selects bilateral
            // ones.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, null, null, null, bilateral, frequency);
        }

        /// <summary>
        /// Return all points in a data record for the selected category; additionally filter the results by stimulus signal
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, int frequency)
        {            
            // Masking is not filtered; only non-bilateral conditions of this output are searched.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, null, null, null, frequency);
        }

        /// <summary>
        /// Return all points in a data record for the selected category and masked state; additionally filter the results by stimulus signal
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="masked"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked, int frequency)
        {
            // A null stimSignalOutput with masked set matches no branch, so the result is null.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, masked, null, null, frequency);
        }

        /// <summary>
        /// Return all points in a data record for the selected category and masked state; additionally filter the results by stimulus signal and hearing dondition
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="masked"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked,
            HearingConditionDevice? hearingCondition, int frequency)
        {
            // A null stimSignalOutput with masked or hearingCondition set selects nothing, so the
            // result is null.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, masked, hearingCondition, null, frequency);
        }

        /// <summary>
        /// Return all points in a data record for the selected category; additionally filter the results by stimulus signal and hearing dondition
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput,
            HearingConditionDevice? hearingCondition, int frequency)
        {
            // Masking is not filtered, so masked and unmasked points of the given output and
            // hearing condition come back together.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, null, hearingCondition, null, frequency);
        }

        /// <summary>
        /// Return all points in a data record for the selected category and masked state; additionally filter the results by stimulus signal and hearing dondition
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="masked"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="bilateral"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequency(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked,
            HearingConditionDevice? hearingCondition, bool? bilateral, int frequency)
        {            
            // Bilateral true is honoured here only when stimSignalOutput, masked and
            // hearingCondition are all set; otherwise nothing matches.
            return GetAllPointsByCategoryAndFrequencyInWorking(pureToneTest, earSide, stimSignalOutput, masked, hearingCondition, bilateral, frequency);
        }

        /// <summary>
        /// All searching for particular points in a pure tone test record work should be centralized on this method
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="masked"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="bilateral"></param>
        /// <param name="frequency"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryAndFrequencyInWorking(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked,
            HearingConditionDevice? hearingCondition, bool? bilateral, int frequency)
        {
            IEnumerable<AudTonePointRecord> ret = null;
            
            IEnumerable<AudTonePointRecord> allPoints = GetAllPointsByCategoryInWorking(pureToneTest, earSide, stimSignalOutput, masked, hearingCondition, bilateral);            
            // Null here means the category has no points at any frequency. A category with points,
            // but none at this frequency, yields an empty sequence instead. Callers tell the two
            // apart with their null checks.
            if(allPoints != null && allPoints.Any())
            {
                ret = allPoints.Where(p => 
                            {
                                // Frequency must match exactly; null entries are skipped. All
                                // results share one frequency, so they come out newest first by
                                // CreationIndex.
                                return p != null && p.StimulusFrequency == frequency;
                            });
            }

            return ret;
        }

        /// <summary>
        /// Grab the data point ordered first in a collection for each frequency in the collection of testPreferences
        /// </summary>
        /// <param name="toneData"></param>
        /// <param name="testCondition"></param>
        /// <param name="frequency"></param>
        /// <param name="allowMaskedUnmaskedCoexist"></param>
        /// <returns></returns>
        public static AudTonePointRecord GetLastPointByCategoryAndFrequency(
            PureToneData toneData, AudMeasConditionsRecord testCondition, int frequency,
            bool allowMaskedUnmaskedCoexist)
        {
            // blackSymbol is left at its default of false.
            IEnumerable<AudTonePointRecord> ret = GetPointsByCategoryAndFrequency(toneData, testCondition, frequency, allowMaskedUnmaskedCoexist);

            // FirstOrDefault takes the first record of the returned sequence. A null or empty
            // result gives null.
            return ret?.FirstOrDefault();
        }

        /// <summary>
        /// Return all points in a data record for the selected category
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, 
            EarSide earSide)
        {            
            return GetAllPointsByCategoryInWorking(pureToneTest, earSide, null, null, null, null);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest,
            EarSide earSide,
            bool bilateral)
        {
            // False is passed as null because both select the same non-bilateral conditions.
            if (!bilateral)
            {
                return GetAllPointsByCategoryInWorking(pureToneTest, earSide, null, null, null, null);
            }
            else
            {
                return GetAllPointsByCategoryInWorking(pureToneTest, earSide, null, null, null, bilateral);
            }
        }

        /// <summary>
        /// Return all points in a data record for the selected category and masked state
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="signalOutput"></param>
        /// <param name="masked"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, bool masked)
        {
            return GetAllPointsByCategoryInWorking(pureToneTest, earSide, signalOutput, masked, null, null);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput)
        {
            return GetAllPointsByCategoryInWorking(pureToneTest, earSide, signalOutput, null, null, null);
        }

        /// <summary>
        /// Combines the results of all tone point collections appearing in the list of SignalOutput types
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="signalOutputs"></param>
        /// <param name="masked"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, List<SignalOutputTypeDevice> signalOutputs, bool masked)
        {
            // The empty list seeds Concat, so an empty signalOutputs gives an empty sequence.
            // signalOutputs must be non-null.
            IEnumerable<AudTonePointRecord> ret = new List<AudTonePointRecord>();

            foreach(SignalOutputTypeDevice t in signalOutputs)
            {
                IEnumerable<AudTonePointRecord> points = GetAllPointsByCategory(pureToneTest, earSide, t, masked);
                // Concat is deferred; the joined points are only read when the sorted result is
                // enumerated.
                ret = ret.Concat(points);
            }
            
            // Points from all outputs are merged into one frequency-then-newest-first order, not
            // grouped by output.
            return OrderByFrequencyThenByCreationIndex(ret);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, List<SignalOutputTypeDevice> signalOutputs)
        {
            // The empty list seeds Concat, so an empty signalOutputs gives an empty sequence.
            // signalOutputs must be non-null.
            IEnumerable<AudTonePointRecord> ret = new List<AudTonePointRecord>();

            foreach(SignalOutputTypeDevice t in signalOutputs)
            {
                IEnumerable<AudTonePointRecord> points = GetAllPointsByCategory(pureToneTest, earSide, t);
                ret = ret.Concat(points);
            }
            
            // Points from all outputs are merged into one frequency-then-newest-first order.
            return OrderByFrequencyThenByCreationIndex(ret);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, bool masked, HearingConditionDevice hearingCondition)
        {
            return GetAllPointsByCategoryInWorking(pureToneTest, earSide, signalOutput, masked, hearingCondition, null);
        }

        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput, HearingConditionDevice hearingCondition)
        {
            return GetAllPointsByCategoryInWorking(pureToneTest, earSide, signalOutput, null, hearingCondition, null);
        }

        /// <summary>
        /// Return all points in a data record for the selected category and masked state
        /// Results are not sorted by frequency
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="signalOutput"></param>
        /// <param name="masked"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="bilateral"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategory(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice signalOutput,
            bool masked, HearingConditionDevice hearingCondition, bool bilateral)
        {
            // All four filters are passed; bilateral true selects only bilateral conditions.
            return GetAllPointsByCategoryInWorking(pureToneTest, earSide, signalOutput, masked, hearingCondition, bilateral);
        }

        /// <summary>
        /// All searching for particular points in a pure tone test record work should be centralized on this method
        /// </summary>
        /// <param name="pureToneTest"></param>
        /// <param name="earSide"></param>
        /// <param name="stimSignalOutput"></param>
        /// <param name="masked"></param>
        /// <param name="hearingCondition"></param>
        /// <param name="bilateral"></param>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> GetAllPointsByCategoryInWorking(
            PureToneDataPureToneTest pureToneTest, EarSide earSide, SignalOutputTypeDevice? stimSignalOutput, bool? masked,
            HearingConditionDevice? hearingCondition, bool? bilateral)
        {
            // Only a null test gives null. A test with no matching conditions gives an empty
            // sequence.
            if (pureToneTest == null)
            {
                return null;
            }

            // Starts as an empty list so that unmatched filter combinations select no points
            // instead of leaving a null.
            IEnumerable<string> conditionsGUIDs = new List<string>();
            // Filters combine only in the patterns tested below. Any other mix leaves
            // conditionsGUIDs empty, and the result is an empty sequence rather than null.
            // Examples are masked or hearingCondition without stimSignalOutput, or bilateral true
            // with only some filters set.
            if (!stimSignalOutput.HasValue && !masked.HasValue && !hearingCondition.HasValue
                && (!bilateral.HasValue || !bilateral.Value))
            {
                conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                        .Where(p => { return p != null && p.EarSide == earSide && p.ApplyBilateralLogic == false; })
                                        .Select(g => { return g.GUID; });
            }
            else if (!stimSignalOutput.HasValue && !masked.HasValue && !hearingCondition.HasValue 
                && bilateral.HasValue && bilateral.Value)
            {
                conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                        .Where(p => { return p != null && p.EarSide == earSide && p.ApplyBilateralLogic; })
                                        .Select(g => { return g.GUID; });
            }
            else
            {
                // With bilateral true this branch selects no conditions. Bilateral conditions are
                // only reached with no filters at all, or with output, masked and hearing
                // condition all set.
                if (stimSignalOutput.HasValue && masked.HasValue && !hearingCondition.HasValue)
                {
                    if(!bilateral.HasValue || !bilateral.Value)
                    {
                        conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                            .Where(p => { return p != null && p.EarSide == earSide && p.StimulusSignalOutput == stimSignalOutput && p.Masked == masked 
                                                        && p.ApplyBilateralLogic == false; })
                                            .Select(g => { return g.GUID; });
                    }                    
                }
                else if (stimSignalOutput.HasValue && !masked.HasValue && !hearingCondition.HasValue)
                {
                    if(!bilateral.HasValue || !bilateral.Value)
                    {
                        conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                            .Where(p => { return p != null && p.EarSide == earSide && p.StimulusSignalOutput == stimSignalOutput
                                                        && p.ApplyBilateralLogic == false; })
                                            .Select(g => { return g.GUID; });
                    }
                }
                else if (stimSignalOutput.HasValue && masked.HasValue && hearingCondition.HasValue
                    && (!bilateral.HasValue || !bilateral.Value))
                {
                    conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                        .Where(p => { return p != null && p.EarSide == earSide && p.StimulusSignalOutput == stimSignalOutput 
                                                    && p.Masked == masked && p.HearingCondition == hearingCondition
                                                    && p.ApplyBilateralLogic == false; })
                                        .Select(g => { return g.GUID; });
                }
                else if (stimSignalOutput.HasValue && !masked.HasValue && hearingCondition.HasValue)
                {
                    if(!bilateral.HasValue || !bilateral.Value)
                    {
                        conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                            .Where(p => { return p != null && p.EarSide == earSide && p.StimulusSignalOutput == stimSignalOutput 
                                                && p.HearingCondition == hearingCondition && p.ApplyBilateralLogic == false; })
                                            .Select(g => { return g.GUID; });
                    }
                }
                else if (stimSignalOutput.HasValue && masked.HasValue && hearingCondition.HasValue && bilateral.HasValue && bilateral.Value)
                {                    
                        conditionsGUIDs = pureToneTest.AudMeasurementConditions
                                            .Where(p => { return p != null && p.EarSide == earSide && p.StimulusSignalOutput == stimSignalOutput 
                                                && p.Masked == masked && p.HearingCondition == hearingCondition
                                                && p.ApplyBilateralLogic; })
                                            .Select(g => { return g.GUID; });
                }
            }
            
            // The filtered points are copied to a list now, so later changes to AudTonePoint do
            // not alter this result. The sort itself runs when the result is enumerated.
            // conditionsGUIDs is a deferred query, so it is scanned again for each tone point
            // tested.
            return OrderByFrequencyThenByCreationIndex(
                        pureToneTest.AudTonePoint.Where(i => 
                            i != null && conditionsGUIDs.Contains(i.AudMeasConditionGUID))
                        .ToList());
        }

        /// <summary>
        /// Re-order the results from a tone point selection so that the results visually match 
        /// the order displayed on the original device as it was measured (last tested point -> first tested point)
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<AudTonePointRecord> OrderByFrequencyThenByCreationIndex(IEnumerable<AudTonePointRecord> points)
        {
            if (points == null)
            {
                return null;
            }

            // Ascending frequency, then newest first. For example, (500 Hz, 2), (250 Hz, 1), (500
            // Hz, 5) becomes (250, 1), (500, 5), (500, 2). Null input gives null, and the sort is
            // deferred until enumeration.
            return points.OrderBy(j => j.StimulusFrequency)
                        .ThenByDescending(r => r.CreationIndex);
        }

        /// <summary>
        /// Retrieve tone test record
        /// </summary>
        /// <param name="pureToneData"></param>
        /// <param name="testType"></param>
        /// <returns></returns>
        public static PureToneDataPureToneTest GetPureToneTest(PureToneData pureToneData, AudTestType testType)
        {
            if(pureToneData == null)
            {
                return null;
            }

            // The first test of the requested type in stored order wins. The result is null when
            // the data, its test list or a matching test is missing.
            return pureToneData.PureToneTest?.Where(t => t != null && t.TestType == testType).FirstOrDefault();
        }
        
        /// <summary>
        /// Retrieve the last point placed on the Pure Tone test graph by searching all Pure Tone Test records's points
        /// Result may be limited in scope by determining reliability indicator setting
        /// </summary>
        /// <param name="toneData"></param>
        /// <returns></returns>
        public static AudTonePointRecord GetLastPureTonePointInPureToneData(PureToneData toneData)
        {
            AudTonePointRecord ret = null;

            IEnumerable<AudTonePointRecord> points = QueryComponent.GetAllPointsFromPureToneData(toneData, false);
            if(points != null && points.Any())
            {
                // The first record in the order returned by GetAllPointsFromPureToneData is taken;
                // null when there are none.
                ret = points.FirstOrDefault();
            }
            return ret;
        }
    }
}
