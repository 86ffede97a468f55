using System;
using System.Collections.Generic;
using Dorrevia.Toolbox.CurveEditor2.Elements;

namespace Dorrevia.Toolbox.CurveEditor2
{
    /// <summary>
    /// The curves one editor holds, keyed by their unique names, and the file they were saved to.
    /// The undo history works on this object.
    /// </summary>
    public abstract class CurveEditorProject
    {
        private readonly SortedList<string, Curve> m_curveContainer = new SortedList<string, Curve>();

        protected CurveEditorProject(CurveEditor2 editor)
        {
            Editor = editor;
        }

        public CurveEditor2 Editor { get; private set; }

        public SortedList<string, Curve> CurveContainer
        {
            get { return m_curveContainer; }
        }

        /// <summary>
        /// The file the project was last loaded from or saved to; empty for a new project.
        /// </summary>
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// The proposed name trimmed, cut to 20 characters and, while another curve holds it,
        /// renumbered (CAM_000, CAM_001, ...).
        /// </summary>
        public string GetFreeCurveName(string name)
        {
            string result = (name ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(result))
            {
                result = "CAM_000";
            }
            result = result.Substring(0, Math.Min(20, result.Length));
            result = result.Replace(Global.TreeViewPathSeparator, "/");
            while (m_curveContainer.ContainsKey(result))
            {
                Helper.Rename(ref result);
            }
            return result;
        }

        /// <summary>
        /// Writes all curves to fileName.
        /// </summary>
        public abstract void Save(string fileName);

        /// <summary>
        /// Adds the curves stored in fileName; returns the messages of curves that could not be
        /// read.
        /// </summary>
        public abstract IList<string> Load(string fileName);
    }
}
