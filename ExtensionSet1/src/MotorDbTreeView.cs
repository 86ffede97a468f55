/*
 * Provides a tree view of motor types grouped into categories, with its own drawing of each node's
 * label and editing helpers. Nodes tagged "category" hold subcategories and entries, and nodes
 * tagged "entry" are motor types. Pasted entries get a Name equal to their category path plus
 * their text and a trailing "/", and that Name is used to find duplicates and sources. Paste, add
 * and remove all move the selection to the node they touched, and paste and add switch on label
 * editing for renaming.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Dorrevia.Toolbox.ExtensionSet1
{
    public class MotorDbTreeView : TreeView
    {
        public MotorDbTreeView()
            : base()
        {
            // OwnerDrawText makes the control call OnDrawNode for each label, while lines, glyphs
            // and icons are still drawn by the system.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            // A node without its own font or colour inherits the tree's; Color.Empty marks an
            // unset colour.
            Font node_Font = e.Node.NodeFont != null ? e.Node.NodeFont : e.Node.TreeView.Font;
            Color node_ForeColor = e.Node.ForeColor;
            if (node_ForeColor == Color.Empty)
                node_ForeColor = e.Node.TreeView.ForeColor;

            // The selected node is filled with the system highlight and gets a focus rectangle;
            // every other node is painted over with the window background first.
            if (e.Node == e.Node.TreeView.SelectedNode)
            {
                node_ForeColor = SystemColors.HighlightText;
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, node_ForeColor, SystemColors.Highlight);

                TextRenderer.DrawText(e.Graphics, e.Node.Text, node_Font, e.Bounds, node_ForeColor, TextFormatFlags.GlyphOverhangPadding);
            }
            else
            {
                e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
                TextRenderer.DrawText(e.Graphics, e.Node.Text, node_Font, e.Bounds, node_ForeColor, TextFormatFlags.GlyphOverhangPadding);
            }
        }

        /// <summary>
        /// Collapses the tree, greys only the first root node and clears the selection before
        /// disabling input.
        /// </summary>
        internal void Disable()
        {
            this.CollapseAll();
            if (this.Nodes.Count > 0)
                this.Nodes[0].ForeColor = Color.Gray;
            this.SelectedNode = null;
            this.Enabled = false;
        }
        /// <summary>
        /// For an entry this is its parent's path, for any other node its own path, and with no
        /// selection it is the first root's path.
        /// </summary>
        internal string CurrentCategory
        {
            get
            {
                if (this.SelectedNode == null)
                    return this.Nodes[0].FullPath;

                return (String)this.SelectedNode.Tag == "entry" ? this.SelectedNode.Parent.FullPath : this.SelectedNode.FullPath;
            }
        }

        /// <summary>
        /// Returns false when nothing is selected, a root is selected, the clipboard holds no
        /// TreeNode, or a move would put the node back where it came from.
        /// </summary>
        internal bool PasteMotorType(bool removeSourceNode)
        {
            if (this.SelectedNode == null)
                return false;

            if (this.SelectedNode.Level == 0)
            {
                MessageBox.Show("Please, paste the new Motor Type inside a category.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            IDataObject iData = Clipboard.GetDataObject();
            if (iData.GetDataPresent(typeof (TreeNode)))
            {                
                // Pasting onto an entry targets the entry's parent category.
                if ((String)this.SelectedNode.Tag != "category") this.SelectedNode = this.SelectedNode.Parent; 

                TreeNode newNode = (TreeNode)iData.GetData(typeof(TreeNode));
                string oldNodeName = newNode.Name;                
                string newNodeName = SelectedNode.FullPath + "/" + newNode.Text;

                // In a move whose source already has this exact name, nothing changes and false is
                // returned.
                if (removeSourceNode && oldNodeName.Equals(newNodeName + "/"))
                    return false;
                
                // Name clashes get "_1" appended until the name is free, e.g. "Motor" becomes
                // "Motor_1", then "Motor_1_1".
                while (SelectedNode.Nodes.ContainsKey(newNodeName + "/")) // check if exists
                    newNodeName += "_1";
                newNode.Name = newNodeName + "/";
                // The visible text is the last "/" segment of the final name, so it carries any
                // "_1" suffix.
                newNode.Text = newNodeName.Split('/').ToList().Last();
                newNode.Tag = "entry";
                newNode.ForeColor = Color.Black;                
                SelectedNode.Nodes.Add(newNode);
                // The node just added is the last child, so it becomes the selection and opens for
                // renaming.
                this.SelectedNode = this.SelectedNode.LastNode;
                this.LabelEdit = true;
                this.SelectedNode.BeginEdit();                
                if (removeSourceNode)
                {
                    // The source is found by its old Name across all levels, after the copy has
                    // been added.
                    TreeNode[] srcNode = Nodes.Find( oldNodeName, true);
                    TreeNode source = srcNode[0];
                    Nodes.Remove(source);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Does nothing unless a category is selected; the new node's text is categoryPath and it
        /// is tagged "category" after editing starts.
        /// </summary>
        internal void AddSubCategory(string categoryPath)
        {
            if (this.SelectedNode != null && this.SelectedNode.Tag.ToString().Equals("category"))
            {
                this.SelectedNode.Nodes.Add(categoryPath);              
                this.SelectedNode = this.SelectedNode.LastNode;
                this.LabelEdit = true;
                this.SelectedNode.BeginEdit();
                this.SelectedNode.Tag = "category";
            }
        }

        /// <summary>
        /// The next sibling, else the previous sibling, else the parent, is saved before removal
        /// and then selected.
        /// </summary>
        internal void RemoveSelectedNode()
        {
            TreeNode nextNode = SelectedNode.NextNode;
            if (nextNode == null)
                nextNode = SelectedNode.PrevNode;
            if (nextNode == null)
                nextNode = SelectedNode.Parent;
            TreeNode currentNode = nextNode;
            SelectedNode.Remove();
            SelectedNode = currentNode;
        }
    }
}
