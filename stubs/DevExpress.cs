// Stand-in for the DevExpress WinForms controls the module uses (not served by any registry here):
// plain Windows Forms controls with the members the module calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }

    public class TextOptions { public HorzAlignment HAlignment { get; set; } }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class AppearanceObject
    {
        public Font Font { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple }

    public enum ButtonPredefines { Combo, Ellipsis }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }
    }
}

namespace DevExpress.XtraEditors
{
    public class XtraUserControl : UserControl { }

    public class XtraForm : Form { }

    public class SimpleButton : Button
    {
        private readonly ToolTip m_toolTip = new ToolTip();
        private string m_toolTipText;

        public string ToolTip
        {
            get { return m_toolTipText; }
            set { m_toolTipText = value; m_toolTip.SetToolTip(this, value); }
        }
    }

    public class SplitterControl : Splitter { }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles m_borderStyle;

        public new BorderStyles BorderStyle
        {
            get { return m_borderStyle; }
            set
            {
                m_borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        public RepositoryItemComboBox(ComboBox comboBox) { Items = comboBox.Items; }
        public ComboBox.ObjectCollection Items { get; }
        /// <summary>
        /// Buttons added here are kept in a list that nothing reads, so unlike DevExpress, no
        /// editor button is ever shown.
        /// </summary>
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
    }

    /// <summary>
    /// An editor whose value is EditValue; Text reads "" for a null value.
    /// </summary>
    public class TextEdit : Control
    {
        protected readonly Control m_editor;
        private object m_editValue;
        private bool m_isSetting;

        public TextEdit() : this(new TextBox()) { }

        protected TextEdit(Control editor)
        {
            m_editor = editor;
            m_editor.Dock = DockStyle.Fill;
            // Only the user's typing or picking, in the focused editor, changes the value.
            m_editor.TextChanged += (sender, e) => { if (!m_isSetting && m_editor.Focused) EditValue = m_editor.Text; };
            Controls.Add(m_editor);
            Properties = new RepositoryItemTextEdit();
        }

        public RepositoryItemTextEdit Properties { get; }

        public event EventHandler EditValueChanged;

        public object EditValue
        {
            get { return m_editValue; }
            set
            {
                if (Equals(m_editValue, value)) return;
                m_editValue = value;
                m_isSetting = true;
                try { m_editor.Text = Text; }
                finally { m_isSetting = false; }
                OnEditValueChanged();
            }
        }

        public override string Text
        {
            get { return m_editValue == null ? "" : m_editValue.ToString(); }
            set { EditValue = value; }
        }

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A TextEdit that drops down Properties.Items.
    /// </summary>
    public class ComboBoxEdit : TextEdit
    {
        private int m_selectedIndex = -1;

        public ComboBoxEdit() : this(new ComboBox()) { }

        private ComboBoxEdit(ComboBox comboBox) : base(comboBox)
        {
            Properties = new RepositoryItemComboBox(comboBox);
        }

        public new RepositoryItemComboBox Properties { get; }

        public event EventHandler SelectedIndexChanged;

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            int index = EditValue == null ? -1 : Properties.Items.IndexOf(EditValue);
            if (index == m_selectedIndex) return;
            m_selectedIndex = index;
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum DrawFocusRectStyle { None, CellFocus, RowFocus }

    public class TreeListAppearanceCollection
    {
        public AppearanceObject Empty { get; } = new AppearanceObject();
        public AppearanceObject EvenRow { get; } = new AppearanceObject();
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
        public AppearanceObject FooterPanel { get; } = new AppearanceObject();
        public AppearanceObject GroupButton { get; } = new AppearanceObject();
        public AppearanceObject GroupFooter { get; } = new AppearanceObject();
        public AppearanceObject HideSelectionRow { get; } = new AppearanceObject();
        public AppearanceObject HorzLine { get; } = new AppearanceObject();
        public AppearanceObject OddRow { get; } = new AppearanceObject();
        public AppearanceObject Preview { get; } = new AppearanceObject();
        public AppearanceObject Row { get; } = new AppearanceObject();
        public AppearanceObject SelectedRow { get; } = new AppearanceObject();
        public AppearanceObject TreeLine { get; } = new AppearanceObject();
        public AppearanceObject VertLine { get; } = new AppearanceObject();
    }

    public class TreeListOptionsBehavior { public bool Editable { get; set; } public bool ShowToolTips { get; set; } }

    public class TreeListOptionsMenu { public bool EnableColumnMenu { get; set; } public bool EnableFooterMenu { get; set; } }

    public class TreeListOptionsSelection { public bool MultiSelect { get; set; } }

    public class TreeListOptionsView
    {
        public bool ShowButtons { get; set; }
        public bool ShowColumns { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public bool ShowFocusedFrame { get; set; }
        public bool ShowIndicator { get; set; }
        public bool ShowRoot { get; set; }
        public bool ShowVertLines { get; set; }
    }

    /// <summary>
    /// A list of rows: draws each node's first value, a click selects a row.
    /// </summary>
    public class TreeList : Control, ISupportInitialize
    {
        private const int RowHeight = 18;

        public TreeList()
        {
            Nodes = new TreeListNodes(this);
            Selection = new TreeListMultiSelection(this);
            BackColor = SystemColors.Window;
            DoubleBuffered = true;
        }

        public TreeListNodes Nodes { get; }
        public TreeListMultiSelection Selection { get; }
        public List<TreeListColumn> Columns { get; } = new List<TreeListColumn>();
        public object StateImageList { get; set; }
        public object SelectImageList { get; set; }
        public TreeListAppearanceCollection Appearance { get; } = new TreeListAppearanceCollection();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        public event EventHandler SelectionChanged;

        /// <summary>
        /// In DevExpress, a parentNode makes the new row a child of that node. This stub ignores
        /// parentNode and always appends a flat row. It also casts nodeData to object[], so any
        /// other kind of node data throws InvalidCastException here instead of being accepted.
        /// </summary>
        public TreeListNode AppendNode(object nodeData, object parentNode)
        {
            var node = new TreeListNode((object[])nodeData);
            Nodes.Add(node);
            return node;
        }

        public void SetNodeIndex(TreeListNode node, int index)
        {
            Nodes.Move(node, index);
        }

        /// <summary>
        /// There is no focused node in this stub. Focusing a node replaces the whole selection with
        /// it and raises SelectionChanged, unless it is already the only selected node.
        /// </summary>
        public void SetFocusedNode(TreeListNode node)
        {
            if (Selection.Count == 1 && Selection[0] == node) return;
            Selection.Set(node);
        }

        public void BeginInit() { }
        public void EndInit() { }

        internal void OnChanged(bool selectionChanged)
        {
            Invalidate();
            if (selectionChanged) SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rows have a fixed height of 18 pixels and there is no scrolling, so a click at Y = 40
        /// picks row 2. A click always replaces the selection: OptionsSelection.MultiSelect is
        /// ignored, unlike DevExpress, where Ctrl and Shift clicks add rows when it is on.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            int index = e.Y / RowHeight;
            if (index < Nodes.Count) Selection.Set(Nodes[index]);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var images = SelectImageList as ImageList;
            for (int i = 0; i < Nodes.Count; i++)
            {
                var row = new Rectangle(0, i * RowHeight, Width, RowHeight);
                bool selected = Selection.Contains(Nodes[i]);
                if (selected) e.Graphics.FillRectangle(SystemBrushes.Highlight, row);
                // DevExpress draws SelectImageIndex from SelectImageList for a selected node. This
                // stub always draws ImageIndex and never draws StateImageList.
                if (images != null && Nodes[i].ImageIndex >= 0 && Nodes[i].ImageIndex < images.Images.Count)
                    e.Graphics.DrawImage(images.Images[Nodes[i].ImageIndex], 1, row.Y + 1);
                // Only the node's first value is drawn. Columns, Appearance and OptionsView are
                // ignored, whereas DevExpress renders every visible column with those settings.
                TextRenderer.DrawText(e.Graphics, Convert.ToString(Nodes[i][0]), Font, new Point(20, row.Y + 2),
                    selected ? SystemColors.HighlightText : SystemColors.WindowText);
            }
        }
    }

    public class TreeListMultiSelection
    {
        private readonly TreeList m_treeList;
        private readonly List<TreeListNode> m_nodes = new List<TreeListNode>();

        internal TreeListMultiSelection(TreeList treeList) { m_treeList = treeList; }

        public int Count { get { return m_nodes.Count; } }
        public TreeListNode this[int index] { get { return m_nodes[index]; } }

        public void Clear()
        {
            bool changed = m_nodes.Count != 0;
            m_nodes.Clear();
            m_treeList.OnChanged(changed);
        }

        public void Add(TreeListNode node)
        {
            if (m_nodes.Contains(node)) return;
            m_nodes.Add(node);
            m_treeList.OnChanged(true);
        }

        public bool Contains(TreeListNode node) { return m_nodes.Contains(node); }

        internal void Set(TreeListNode node)
        {
            m_nodes.Clear();
            m_nodes.Add(node);
            m_treeList.OnChanged(true);
        }

        internal void Remove(TreeListNode node)
        {
            m_treeList.OnChanged(m_nodes.Remove(node));
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumn { public bool AllowFocus { get; set; } }

    public class TreeListColumn
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Name { get; set; }
        public int VisibleIndex { get; set; }
        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly object[] m_values;

        internal TreeListNode(object[] values) { m_values = values; }

        public object this[int columnIndex]
        {
            get { return m_values[columnIndex]; }
            set { m_values[columnIndex] = value; }
        }

        public object Tag { get; set; }
        public int ImageIndex { get; set; } = -1;
        public int SelectImageIndex { get; set; } = -1;
    }

    public class TreeListNodes
    {
        private readonly DevExpress.XtraTreeList.TreeList m_treeList;
        private readonly List<TreeListNode> m_nodes = new List<TreeListNode>();

        internal TreeListNodes(DevExpress.XtraTreeList.TreeList treeList) { m_treeList = treeList; }

        public int Count { get { return m_nodes.Count; } }
        public TreeListNode this[int index] { get { return m_nodes[index]; } }

        public int IndexOf(TreeListNode node) { return m_nodes.IndexOf(node); }

        public void RemoveAt(int index) { Remove(m_nodes[index]); }

        public void Remove(TreeListNode node)
        {
            m_nodes.Remove(node);
            m_treeList.Selection.Remove(node);
        }

        public void Clear()
        {
            m_nodes.Clear();
            m_treeList.Selection.Clear();
        }

        internal void Add(TreeListNode node)
        {
            m_nodes.Add(node);
            m_treeList.OnChanged(false);
        }

        internal void Move(TreeListNode node, int index)
        {
            m_nodes.Remove(node);
            m_nodes.Insert(index, node);
            m_treeList.OnChanged(false);
        }
    }
}
