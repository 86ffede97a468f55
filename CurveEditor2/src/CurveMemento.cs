using System.ComponentModel;

using GenericUndoRedo;

using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
  /// <summary>
  /// Provides an abstract base class for any undo/redo actions
  /// performed on the CurveEditor.
  /// </summary>
  abstract class CurveMemento : IMemento<CurveEditorProject>
  {
    protected CurveEditor2 editor;

    /// <summary>
    /// Restores the current editor state to the state when a memento of 
    /// this type has been created.
    /// </summary>
    /// <param name="target">Represents the editor that should be modified.</param>
    /// <returns>
    /// Returns a memento of opposite type that holds the current editors state.
    /// </returns>
    public abstract IMemento<CurveEditorProject> Restore(CurveEditorProject target);

    /// <summary>
    /// Gets a boolean value answering the question if the memento can actually be used
    /// to restore the editors state.
    /// </summary>
    [Browsable(false)]
    public abstract bool IsSupported { get; }

    /// <summary>
    /// Initializes new instance of CurveMemento class.
    /// </summary>
    /// <param name="editor">
    /// Represents the editor the memento belongs to.
    /// </param>
    public CurveMemento(CurveEditor2 editor)
    {
      this.editor = editor;
    }
  }

  class RemoveNodeMemento : CurveMemento
  {
    private Node removed;
    private string curveName;
    private string containerName;
    private bool wasStartingNode;

    public RemoveNodeMemento(CurveEditor2 editor, string curveName, string containerName, Node removed)
      : base(editor)
    {
      this.curveName = curveName;
      this.containerName = containerName;
      this.removed = removed;
      // Recorded at removal, while the node still belongs to its curve.
      this.wasStartingNode = removed.RelatedCurve.FirstNode == removed;
    }

    /// <see cref="IMemento.IsSupported"/>
    public override bool IsSupported
    {
      get { return true; }
    }

    /// <see cref="IMemento{CurveEditorProject}.Restore">
    public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
    {
      // Restoring a removal yields the matching add memento, so redo can remove the same node
      // again.
      AddNodeMemento memento = new AddNodeMemento(target.Editor, curveName, containerName, removed);

      if (removed.NodeType == enumNodeType.GuideNode)
      {
        ((GuideNode)removed).Add(target.CurveContainer[curveName]);

        //reconnect GuidePolies in case of hidden standstill
        if (removed.RelatedCurve.CurveType == BusinessLogic.DriveControl.SynchronizedMotion.IsdCurveType.Isd510LabelingCamProfile && ((GuideNode)removed).SucceedingSegments.Count > 0)
        {
          ((GuideNode)removed).SucceedingSegments[0].Add(false);
        }

        removed.RelatedCurve.CurveData.ConnectSucceedingGuideNodes(true);
      }
      else
      {
        ((TimeNode)removed).Add((ContainerSegment)target.CurveContainer[curveName].GetGuideSegment(containerName));
      }

      // this gives the ManagementStates a chance to do something nice in the next mouse move event.
      StaticManagement.GetManager(target.Editor).ToBeSelected = removed;

      return memento;
    }
  }
  
  class AddNodeMemento : CurveMemento
  {
    private string curveName;
    private string containerName;
    private Node node;

    public AddNodeMemento(CurveEditor2 editor, string curveName, string containerName, Node node)
      : base(editor)
    {
      this.curveName = curveName;
      this.containerName = containerName;
      this.node = node;
    }

    /// <see cref="IMemento.IsSupported"/>
    public override bool IsSupported
    {
      get { return true; }
    }

    /// <see cref="IMemento{CurveEditorProject}.Restore">
    public override IMemento<CurveEditorProject> Restore(CurveEditorProject target)
    {
      // Undoing an add yields a remove memento; it is built before the node is removed, because
      // the constructor reads the node's curve and its first node.
      RemoveNodeMemento memento = new RemoveNodeMemento(target.Editor, curveName, containerName, node);

      Curve curve = target.CurveContainer[curveName];

      if (node.NodeType == enumNodeType.GuideNode)
      {
        // The node is looked up again by name in the target curve, so the removal acts on the
        // instance that currently belongs to that curve.
        curve.GetGuideNode(node.Name).Remove();
      }
      else
      {
        curve.GetTimeNode(node.Name).Remove();
      }

      // After removal the remaining guide nodes are reconnected, as is also done after a guide
      // node is restored.
      curve.CurveData.ConnectSucceedingGuideNodes(true);

      //this gives the ManagementStates a chance to do something nice in the next mouse move event.
      StaticManagement.GetManager(target.Editor).ToBeSelected = target.CurveContainer[curveName];

      return memento;
    }
  }
}
