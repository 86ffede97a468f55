/*
 * Converts cam curve data between the editor's basic, labeling and advanced cam representations,
 * and decides whether a curve may be turned into a given curve type. Each Convert builds a fresh
 * profile, wraps it in a new specific-data object bound to the same editor and related curve, and
 * then moves nodes and segments across under their original keys. Guide segments from the basic
 * cam and the blocks of the labeling cam are reused rather than cloned, so the source objects are
 * changed by the conversion. FirstNode is resolved by name, so node keys and names must match
 * between source and result.
 */
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.SpecializedCam;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements.BasicCam;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
    /// <summary>
    /// Class with all the needed convert methods.
    /// </summary>
    static class CamDataConverter
    {
        /// <summary>
        /// Accepts every subtype request: the data and subtype are not inspected.
        /// </summary>
        public static bool ConversionSanityCheck(CurveSpecificData data, IsdCurveSubType isdCurveSubType)
        {
            return true;
        }

        /// <summary>
        /// A curve whose type already equals the requested type passes at once; the remaining
        /// checks look at an advanced cam's contents before allowing the change.
        /// </summary>
        public static bool ConversionSanityCheck(CurveSpecificData data, IsdCurveType isdCurveType)
        {
            //Check we have the correct ID
            if (data.Curve.CurveType == isdCurveType ||
                (data.Curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile && isdCurveType == IsdCurveType.Isd510AdvancedCamProfile) ||
                (data.Curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile && isdCurveType == IsdCurveType.Isd510AdvancedCamProfile))
            {
                return true;
            }
            //Incompatible elements
            if ((data.Curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile && isdCurveType == IsdCurveType.Isd510AdvancedCamProfile) ||
                (data.Curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile && isdCurveType == IsdCurveType.Isd510AdvancedCamProfile))
            {
                return false;
            }


            //Check if we want to convert from a single block cam to a multi block cam
            if (data.Curve.CurveType == IsdCurveType.Isd510AdvancedCamProfile)
            {
                if (isdCurveType == IsdCurveType.Isd510AdvancedCamProfile)
                {
                    //Check every segment
                    Isd510AdvancedCamSpecificData camData = data as Isd510AdvancedCamSpecificData;
                    // A cam with any time nodes or time segments is rejected, because only
                    // guide-based content is carried over.
                    if (camData.TimeNodes.Count > 0 || camData.TimeSegments.Count > 0)
                    {
                        return false;
                    }

                    // Every guide segment must be polynomial; a single other segment type rejects
                    // the whole curve.
                    foreach (GuideSegment segment in camData.GuideSegments.Values)
                    {
                        if (segment.GuideSegmentType != enumGuideSegmentType.GuidePoly)
                        {
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        public static Isd510AdvancedCamSpecificData Convert(CurveEditor2 editor, Isd510BasicCamSpecificData data, bool keepGuidePolys)
        {
            // The new advanced profile keeps the source file name and display name but always uses
            // the standard subtype.
            AdvancedCamProfile profile = new AdvancedCamProfile(data.Curve.Filename, IsdCurveSubType.Standard);
            profile.Name = data.Name;

            Isd510AdvancedCamSpecificData result = new Isd510AdvancedCamSpecificData(editor, data.RelatedCurve, profile);
            // Initialize runs before any guide node or segment is added.
            result.Initialize();

            //Adding 
            foreach (KeyValuePair<string, BasicCamDataPointElement> pair in data.DataPointElements)
            {
                string key = pair.Key;
                AdvancedCamGuideNode node = pair.Value.ToGuideNode();
                result.AddGuideNode(key, node);
                // The node id is registered with the profile under the same key as in the source,
                // keeping ids stable across the conversion.
                profile.AddExistingNodeId(node.ToolboxGuideNode.Id);
            }
            Dictionary<string, GuideSegment> sortedSegments = new Dictionary<string, GuideSegment>();
            foreach (KeyValuePair<string, GuideSegment> pair in data.GuideSegments)
            {
                sortedSegments.Add(pair.Key, pair.Value);
            }

            // Each segment object is reused, not copied: its neighbour references are repointed to
            // the new guide nodes, so the source data's segments end up pointing at nodes of the
            // result.
            foreach (KeyValuePair<string, GuideSegment> pair in sortedSegments)
            {
                string key = pair.Key;
                // Only neighbours found by name among the converted nodes are replaced; a null or
                // unknown neighbour is left as it was.
                if (pair.Value.PrecedingNode != null && result.GuideNodes.ContainsKey(pair.Value.PrecedingNode.Name))
                {
                    pair.Value.PrecedingNode = result.GuideNodes[pair.Value.PrecedingNode.Name];
                    ((pair.Value.ToolboxSegment as Isd510Segment).PrecedingNodeId) = pair.Value.PrecedingNode.ToolboxNode.Id;
                }
                if (pair.Value.SucceedingNode != null && result.GuideNodes.ContainsKey(pair.Value.SucceedingNode.Name))
                {
                    pair.Value.SucceedingNode = result.GuideNodes[pair.Value.SucceedingNode.Name];
                }


                result.AddGuideSegment(key, pair.Value);
                // An id of 0 marks a segment with no id yet, so the curve hands out one; any other
                // id is registered with the curve as already in use.
                if (pair.Value.ToolboxSegment.Id == 0)
                {
                    pair.Value.ToolboxSegment.Id = result.Curve.GetOrCreateSegmentId();
                }
                else
                {
                    result.Curve.AddExistingSegmentId(pair.Value.ToolboxSegment.Id);
                }
            }
            if (data.FirstNode != null)
            {
                // The first node is looked up by name in the converted nodes, so it must be one of
                // the data points added above.
                result.FirstNode = result.GuideNodes[data.FirstNode.Name];
            }
            return result;
        }
        public static Isd510AdvancedCamSpecificData Convert(CurveEditor2 editor, Isd510LabelingCamSpecificData data)
        {

            AdvancedCamProfile curve;
            // The combined profile starts with an empty file name and the standard subtype; the
            // settings below are copied field by field from the labeling profile.
            AdvancedCamProfile profile = new AdvancedCamProfile(string.Empty, IsdCurveSubType.Standard);
            LabelingCamProfile oldProfile = data.CamProfile;

            profile.Version = oldProfile.Version;

            profile.WorkingPointCyclesPerSec = oldProfile.WorkingPointCyclesPerSec;

            profile.MasterScalingNumerator = oldProfile.MasterScalingNumerator;
            profile.MasterScalingDenominator = oldProfile.MasterScalingDenominator;
            profile.DefineMasterScaling = oldProfile.DefineMasterScaling;
            profile.SlaveScalingNumerator = oldProfile.SlaveScalingNumerator;
            profile.SlaveScalingDenominator = oldProfile.SlaveScalingDenominator;
            profile.DefineSlaveScaling = oldProfile.DefineSlaveScaling;

            profile.AxisModuloRevMin = oldProfile.AxisModuloRevMin;
            profile.AxisModuloRevMax = oldProfile.AxisModuloRevMax;

            // Both control parameter sets are copied separately, including the lag error values
            // and whether lag error is defined.
            profile.ControlParameterSet1.SpeedP = oldProfile.ControlParameterSet1.SpeedP;
            profile.ControlParameterSet1.SpeedI = oldProfile.ControlParameterSet1.SpeedI;
            profile.ControlParameterSet1.SpeedD = oldProfile.ControlParameterSet1.SpeedD;
            profile.ControlParameterSet1.Inertia = oldProfile.ControlParameterSet1.Inertia;
            profile.ControlParameterSet1.PositionP = oldProfile.ControlParameterSet1.PositionP;
            profile.ControlParameterSet1.PositionI = oldProfile.ControlParameterSet1.PositionI;
            profile.ControlParameterSet1.PositionD = oldProfile.ControlParameterSet1.PositionD;
            profile.ControlParameterSet1.PositionFeedForward = oldProfile.ControlParameterSet1.PositionFeedForward;

            profile.ControlParameterSet2.SpeedP = oldProfile.ControlParameterSet2.SpeedP;
            profile.ControlParameterSet2.SpeedI = oldProfile.ControlParameterSet2.SpeedI;
            profile.ControlParameterSet2.SpeedD = oldProfile.ControlParameterSet2.SpeedD;
            profile.ControlParameterSet2.Inertia = oldProfile.ControlParameterSet2.Inertia;
            profile.ControlParameterSet2.PositionP = oldProfile.ControlParameterSet2.PositionP;
            profile.ControlParameterSet2.PositionI = oldProfile.ControlParameterSet2.PositionI;
            profile.ControlParameterSet2.PositionD = oldProfile.ControlParameterSet2.PositionD;
            profile.ControlParameterSet2.PositionFeedForward = oldProfile.ControlParameterSet2.PositionFeedForward;

            profile.ControlParameterSet1.LagError = oldProfile.ControlParameterSet1.LagError;
            profile.ControlParameterSet1.LagErrorTime = oldProfile.ControlParameterSet1.LagErrorTime;
            profile.ControlParameterSet2.LagError = oldProfile.ControlParameterSet2.LagError;
            profile.ControlParameterSet2.LagErrorTime = oldProfile.ControlParameterSet2.LagErrorTime;

            profile.ControlParameterSet1.IsLagErrorDefined = oldProfile.ControlParameterSet1.IsLagErrorDefined;
            profile.ControlParameterSet2.IsLagErrorDefined = oldProfile.ControlParameterSet2.IsLagErrorDefined;
            //Copying every block
            foreach (Block block in data.Blocks.Values)
            {
                // Each block is converted by the builder chosen for its block type, using the
                // labeling profile's type, into its own advanced profile.
                curve = BlockBuilder.getInstance(block.ToolboxBlock.BlockType).Convert(block.ToolboxBlock, oldProfile.Type);
                Isd510AdvancedCamSpecificData blockData = new Isd510AdvancedCamSpecificData(editor, data.RelatedCurve, curve);
                blockData.Initialize();
                // The block's data is replaced by the new per-block advanced data, so the source
                // blocks are changed by this conversion.
                block.BlockData = blockData;

                // Nodes, segments and exit conditions of every block are appended to the combined
                // profile in block order.
                foreach (INode node in curve.nodeList)
                {
                    profile.AddNode(node);
                }
                foreach (ISegment seg in curve.segmentList)
                {
                    profile.AddSegment(seg);
                }
                foreach (AdvancedCamExitCondition exitCondition in curve.ExitConditions)
                {
                    profile.AddExit(exitCondition);
                }
            }






            // The result wraps the combined profile, while each block keeps its own per-block
            // data.
            Isd510AdvancedCamSpecificData result = new Isd510AdvancedCamSpecificData(editor, data.RelatedCurve, profile);
            return result;
        }

        public static Isd510BasicCamSpecificData Convert(CurveEditor2 editor, Isd510AdvancedCamSpecificData data)
        {
            // The basic profile takes over the file name and display name and always uses the
            // standard subtype.
            BasicCamProfile baseProfile = new BasicCamProfile(data.Curve.Filename, IsdCurveSubType.Standard);
            baseProfile.Name = data.Name;

            BasicCamProfile profile = baseProfile;
            // The master factor limits come from the related curve, not from the advanced profile.
            profile.UduMasterFactor.GMin = data.RelatedCurve.UduMasterFactor.GMin;
            profile.UduMasterFactor.GMax = data.RelatedCurve.UduMasterFactor.GMax;


            Isd510BasicCamSpecificData result = new Isd510BasicCamSpecificData(editor, data.RelatedCurve, profile);

            //Adding 
            foreach (KeyValuePair<string, GuideNode> pair in data.GuideNodes)
            {
                string key = pair.Key;
                // Every guide node is cast to an advanced guide node and turned into a basic data
                // point stored under the same key; only nodes are transferred here.
                BasicCamDataPointElement node = (pair.Value as AdvancedCamGuideNode).ToBasicDataPoint();
                result.AddGuideNode(key, node);
            }

            if (data.FirstNode != null)
            {
                // The first node is resolved by name among the new data points, which share their
                // keys with the source guide nodes.
                result.FirstNode = result.DataPointElements[data.FirstNode.Name];
            }
            return result;
        }
    }
}
