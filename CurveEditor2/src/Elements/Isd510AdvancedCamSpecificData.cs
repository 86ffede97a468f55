/*
 * Wraps an advanced CAM profile so the curve editor can show and edit it, exposing
 * control-parameter, following-error and scaling containers in a property grid. Initialize must
 * run after construction: it builds editor nodes from the profile's node list first, then builds
 * segments that look up those nodes by ID. Actions and exit conditions are read straight from the
 * profile on every access, and lookup helpers search them by display name or ID. End nodes are
 * derived from guide nodes that have no succeeding segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl;
using Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion;
using Dorrevia.Toolbox.CurveEditor2.Elements.CamElements;
using Dorrevia.Toolbox.Util.ComponentModel;

using MotionSegment = Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion.Segment;
using ProfileGuideNode = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.GuideNode;
using ProfileTimeNode = Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.TimeNode;

namespace Dorrevia.Toolbox.CurveEditor2.Elements
{
  [System.ComponentModel.Browsable(true)]
  [System.ComponentModel.TypeConverter(typeof(PropertySorter))]
  public class Isd510AdvancedCamSpecificData : AdvancedCurveSpecificData
  {
    /// <summary>
    /// Yields null when the underlying curve is not an AdvancedCamProfile, in which case the action
    /// and exit members below throw on access.
    /// </summary>
    private AdvancedCamProfile CamProfile
    {
      get { return this.m_curve as AdvancedCamProfile; }
    }

    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DisplayName("Control parameters")]
    [System.ComponentModel.Description("Defines the control parameter settings for the CAM profile.")]
    public ControlParameterContainer ControlParameters { get; private set; }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DisplayName("Following Error")]
    [System.ComponentModel.Description("Defines the following error settings for the CAM profile.")]
    public FollowingErrorContainer FollowingError { get; private set; }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DisplayName("Scaling")]
    [System.ComponentModel.Description("Defines the scaling settings for the CAM profile.")]
    public ScalingContainer Scaling { get; private set; }
    public Isd510AdvancedCamSpecificData(CurveEditor2 editor, Curve relatedCurve, AdvancedCamProfile camProfile) :
      base(editor, relatedCurve, camProfile)
    {
      this.ControlParameters = new ControlParameterContainer(camProfile);
      // Must follow the ControlParameters assignment, because the following-error container is
      // built on top of the control-parameter container.
      this.FollowingError = new FollowingErrorContainer(this.ControlParameters);
      this.Scaling = new ScalingContainer(camProfile);
    }

    /// <summary>
    /// Nodes must be built before segments, because each segment resolves its preceding and
    /// succeeding nodes from m_guideNodes by ID.
    /// </summary>
    public virtual void Initialize()
    {
      AdvancedCamProfile camProfile = this.Curve as AdvancedCamProfile;

      // initialize nodes
      foreach (Isd510Node curveNode in camProfile.nodeList)
      {
        if (curveNode is IGuideNode)
        {
          Elements.CamElements.AdvancedCamGuideNode newNode =
            new CamElements.AdvancedCamGuideNode(this.Editor, this.RelatedCurve, string.Empty, curveNode as ProfileGuideNode);
          this.m_guideNodes.Add(newNode.Name, newNode);
          // The guide node with ID 0 becomes FirstNode; if no node has ID 0, FirstNode is not set
          // here.
          if (newNode.Id == 0)
          {
            this.FirstNode = newNode;
          }
        }
        else
        {
          Elements.CamElements.AdvancedCamTimeNode newNode =
            new CamElements.AdvancedCamTimeNode(this.Editor, this.RelatedCurve, string.Empty, curveNode as ProfileTimeNode);
          this.m_timeNodes.Add(newNode.Name, newNode);
        }
        camProfile.AddExistingNodeId(curveNode.Id);
      }

      // initialize segments
      var preSortedSegments = new List<Isd510Segment>(camProfile.segmentList);

      // HINT: we don't sort the segments - the order on GUI has to be the same as in the CAM profile

      // create IGuideSegments
      int segmentCounter = 0;
      // The counter advances for accepted time segments too, so guide segment names can skip
      // numbers: guide, time, guide yields SEGMENT_000 and SEGMENT_002.
      foreach (Isd510Segment segment in preSortedSegments)
      {
        // NOTE: every segments counter always has a total of three digits
        // this is needed to guarantee that sorting by name does not change the order
        string newSegmentName = string.Format("SEGMENT_{0}", segmentCounter.ToString("D3"));

        // determine preceding node
        GuideNode precedingNode;
        try
        {
          // ElementAt(0) throws when no guide node has the matching ID, which sends control to the
          // catch block below.
          precedingNode = this.m_guideNodes.Values.Where(gn => gn.ToolboxGuideNode.Id == segment.PrecedingNodeId).ElementAt(0);
        }
        catch
        {
          this.Editor.outputWin.OutputText = string.Format("\nERROR: Segment [ID={0}]: invalid  or not existing preceding node specified ([ID={1}]). Loading of the CAM profile was interrupted. \n", ((MotionSegment)segment).Id, segment.PrecedingNodeId);
          this.Editor.ShowOutputWindow();

          // Loading stops at the first bad reference; nodes and segments created before this point
          // stay in their collections.
          return;
        }
        // determine succeeding node
        GuideNode succeedingNode;
        try
        {
          succeedingNode = this.m_guideNodes.Values.Where(gn => gn.ToolboxGuideNode.Id == ((MotionSegment)segment).SucceedingNodeId).ElementAt(0);
        }
        catch
        {
          this.Editor.outputWin.OutputText = string.Format("\nERROR: Segment [ID={0}]: invalid or not existing succeeding node specified ([ID={1}]). Loading of the CAM profile was interrupted. \n", ((MotionSegment)segment).Id, ((MotionSegment)segment).SucceedingNodeId);
          this.Editor.ShowOutputWindow();

          return;
        }

        // Guide segments are matched against their concrete interfaces in order, and the first
        // match decides the editor class; an unrecognised guide segment type throws.
        if (segment is IGuideSegment)
        {
          GuideSegment newSegment;
          if (segment is IGuidePoly)
          {
            newSegment = new GuidePoly(this.Editor, this.RelatedCurve, newSegmentName, precedingNode, succeedingNode, segment as IGuidePoly);
          }
          else if (segment is IAngleSegment)
          {
            newSegment = MoveDistanceSegmentBase.Create(this.Editor, RelatedCurve, newSegmentName, precedingNode, succeedingNode, segment as IAngleSegment);
          }
          else if (segment is IReturnSegment)
          {
            newSegment = new ReturnSegment(this.Editor, this.RelatedCurve, newSegmentName, precedingNode, succeedingNode, segment as IReturnSegment);
          }
          else if (segment is IContainerSegment)
          {
            newSegment = new ContainerSegment(this.Editor, this.RelatedCurve, newSegmentName, precedingNode, succeedingNode, segment as IContainerSegment);
          }
          else if (segment is IFlyingStopSegment)
          {
            newSegment = new FlyingStopSegment(this.Editor, this.RelatedCurve, newSegmentName, precedingNode, succeedingNode, 0, segment as IFlyingStopSegment);
          }
          else
          {
            throw new Exception();
          }

          this.m_guideSegments.Add(newSegment.Name, newSegment);
        }
        else if (segment is ITimeSegment)
        {
          // Only the three listed time segment kinds are accepted; they are not wrapped in editor
          // objects, but their IDs are still registered below and the counter still advances.
          if (!(segment is IPatternSearchSegment) && !(segment is IRectangleMarkSegment) && !(segment is ITimePoly))
          {
            throw new Exception();
          }
        }
        else
        {
          // unknown segment type: stop loading
          return;
        }
        camProfile.AddExistingSegmentId(((MotionSegment)segment).Id);

        segmentCounter++;
      }
    }

    [System.ComponentModel.Browsable(false)]
    public System.Collections.Generic.IEnumerable<CamElements.CamAction> Actions
    {
      get
      {
        // Select is deferred, so every enumeration creates new CamAction wrappers over the current
        // action list.
        return this.CamProfile.ActionList.Select(act => new CamElements.CamAction(act, this.Editor, this.RelatedCurve));
      }
    }
    /// <summary>
    /// Only the argument is trimmed; it must equal the generated action name exactly, case
    /// included. The first matching action in list order is returned, and a null name throws.
    /// </summary>
    public bool ContainsAction(string name, out AdvancedCamAction action)
    {
      foreach (AdvancedCamAction act in this.CamProfile.ActionList)
      {
        if (name.Trim().Equals(CamAction.GetActionName(act.Type, act.ActionId)))
        {
          action = act;
          return true;
        }
      }

      action = null;
      return false;
    }
    /// <summary>
    /// Returns the first action whose ActionId matches; action is null when the method returns
    /// false.
    /// </summary>
    public bool ContainsAction(ushort actionId, out AdvancedCamAction action)
    {
      foreach (AdvancedCamAction act in this.CamProfile.ActionList)
      {
        if (act.ActionId == actionId)
        {
          action = act;
          return true;
        }
      }

      action = null;
      return false;
    }
    public bool ContainsAction(ushort actionId)
    {
      AdvancedCamAction dummy;
      return this.ContainsAction(actionId, out dummy);
    }
    /// <summary>
    /// Matches the trimmed name exactly against the generated exit name of each condition and
    /// returns the first hit in list order.
    /// </summary>
    public bool ContainsExit(string name, out AdvancedCamExitCondition exit)
    {
      foreach (AdvancedCamExitCondition xit in this.CamProfile.ExitConditions)
      {
        if (name.Trim().Equals(CamElements.CamExit.GetExitName(xit.Type, xit.ExitId)))
        {
          exit = xit;
          return true;
        }
      }

      exit = null;
      return false;
    }
    /// <summary>
    /// Returns the first exit condition whose ExitId matches; exit is null when the method returns
    /// false.
    /// </summary>
    public bool ContainsExit(int exitId, out AdvancedCamExitCondition exit)
    {
      foreach (AdvancedCamExitCondition xit in this.CamProfile.ExitConditions)
      {
        if (xit.ExitId == exitId)
        {
          exit = xit;
          return true;
        }
      }

      exit = null;
      return false;
    }
    public bool ContainsExit(int exitId)
    {
      AdvancedCamExitCondition dummy;
      return this.ContainsExit(exitId, out dummy);
    }
    [System.ComponentModel.Browsable(false)]
    public System.Collections.Generic.IEnumerable<CamElements.CamExit> ExitConditions
    {
      get
      {
        // Deferred like Actions, so each enumeration builds new CamExit wrappers from the
        // profile's current exit conditions.
        return this.CamProfile.ExitConditions.Select(ec => new CamElements.CamExit(ec, this.Editor, this.RelatedCurve));
      }
    }

    protected override void OnSetFirstNode(GuideNode previousLastNode, GuideNode previousFirstNode)
    {
      // do nothing - to do so would change the ID of the first node
    }

    [System.ComponentModel.DisplayName("End node")]
    [System.ComponentModel.Description("End node of the CAM profile.")]
    public override GuideNode LastNode
    {
      get
      {
        return null;
      }
    }
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("\u200B\u200B\u200BParameters")]
    [System.ComponentModel.DisplayName("End nodes")]
    [System.ComponentModel.Description("IDs of all end nodes of the CAM profile. A guide node for which no following segment is defined is called an end node.")]
    [PropertyOrder(101)]
    public string EndNodesString
    {
      get
      {
        // A guide node counts as an end node when its SucceedingSegments collection is empty; IDs
        // keep the order of the GuideNodes values.
        string[] endIds = this.GuideNodes.Values.Where(guideNode => guideNode.SucceedingSegments.Count == 0).Select(guideNode => guideNode.Id.ToString()).ToArray<string>();

        // For end nodes 3 and 7 this yields "[3], [7]"; with no end nodes it yields an empty
        // string rather than "[]".
        return (endIds.Length == 0) ? string.Empty : ("[" + string.Join("], [", endIds) + "]");
      }
    }

    public override string ToString()
    {
      return "DDS advanced CAM profile";
    }
  }
}
