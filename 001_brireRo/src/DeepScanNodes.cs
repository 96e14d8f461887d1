/*
 * Holds one node of a tree of scanned items: a name, two lists of further nodes, selection and
 * expansion flags, sector and size numbers, native pointers and numbering, and display values. The
 * class has no logic; callers fill its fields and properties directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace brireRo
{
    public class DeepScanNodes 
    {
        #region Members
        public string Name;
        #endregion

        #region Construction and Destruction
        public DeepScanNodes ()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the very list held in the public field _ChildrenDeep, so additions through
        /// either reach the same list; the property has no setter, but the field itself can be
        /// replaced.
        /// </summary>
        public List<DeepScanNodes> ChildrenDeep 
        {
            get { return this._ChildrenDeep;} 
        }
        public List<DeepScanNodes> GrandChildrenDeep 
        {
            get { return this._GrandChildrenDeep;} 
        }
        #endregion

        /// <summary>
        /// Created with the object, so both lists start empty rather than null.
        /// </summary>
        public List<DeepScanNodes> _ChildrenDeep = new List<DeepScanNodes>();
        public List<DeepScanNodes> _GrandChildrenDeep = new List<DeepScanNodes>();

        /// <summary>
        /// Starts at zero; nothing in this class changes it.
        /// </summary>
        public int Count = 0;
        
        public bool IsSelected = false;
        public bool IsExpanded = false;

        public ulong ullSector       { get; set; }
        public ulong ullSize         { get; set; }
        /// <summary>
        /// Nullable, so it can hold a third state besides true and false.
        /// </summary>
        public bool?  IsChecked     { get; set; }
        public Visibility IsVisibility { get; set; }
        public string path           { get; set; }
        public ImageSource ListIconTemp      { get; set; }
        public IntPtr pNext          { get; set; }
        public IntPtr pChild         { get; set; }
        public IntPtr pParent        { get; set; }
        public IntPtr pPartInfo      { get; set; }
        public IntPtr CurrentAddress { get; set; }
        public uint dwSelfNum        { get; set; }
        public uint dwParentNum      { get; set; }
        public IntPtr pwcName { get; set; }
        public ushort wCT            { get; set; }
        public ushort wAT            { get; set; }
        public byte bStatus { get; set; }
        public ImageSource  SystemIcon   { get; set; }
        public int Identity { get; set; }
        public byte IsThisRAWFolderFile { get; set; }

        public String ModifiedDate   { get; set; }
        public DateTime ActualDate   { get; set; }

        public FontWeight Fontweight {get; set;}
        public Visibility FolderVisibilty { get; set; }
    }
}
