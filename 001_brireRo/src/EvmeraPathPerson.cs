/*
 * Holds one entry of the recovered file tree: its name, size, sector, type and dates, plus the
 * display state that views bind to, such as checked, selected, expanded, visibility, icons and
 * font weight. Children and GrandChildren return the backing lists themselves, so adding to them
 * changes this node. The IntPtr members store native addresses, and this class only keeps them.
 */
using System;
using System.Collections.Generic;

using System.Windows.Media;
using System.Windows;

namespace brireRo
{
    public class EvmeraPathPerson
    {
        public List<EvmeraPathPerson> _children = new List<EvmeraPathPerson>();
        public List<EvmeraPathPerson> _GrandChildren= new List<EvmeraPathPerson>();
        public System.IntPtr selfaddress;
        public string Name;
        public string ScanName;
        public List<EvmeraPathPerson> Children
        {
            get { return _children; }
        }
        public List<EvmeraPathPerson> GrandChildren
        {
            get { return _GrandChildren; }
        }
        public ulong ullSector { get; set; }
        
        public ulong ullSize { get; set; }
        /// <summary>
        /// Being nullable, IsChecked can hold a third, null state besides true and false.
        /// </summary>
        public bool? IsChecked { get; set; }

        public Visibility IsVisibility { get; set; }
        public string fType { get; set; }
        public string path { get; set; }
        public bool IsSelected = false;
        public bool IsExpanded = false;
        public ImageSource ListIconTemp { get; set; }
        public int Count = 0;
        public System.IntPtr pNext { get; set; }
        public System.IntPtr pChild { get; set; }
        public System.IntPtr pParent { get; set; }
        //Extra 
        public uint dwID { get; set; }
        public uint dwSelfNum { get; set; }
        public uint dwParentNum { get; set; }
        public System.IntPtr pwcName { get; set; }
        public System.IntPtr CurrentAddress { get; set; }    
        public UInt16 wCT { get; set; }
        public UInt16 wAT { get; set; }
        public byte bStatus { get; set; }
        public byte bMarked { get; set; }
        public byte bNameLength { get; set; }
        public ImageSource SystemIcon { get; set; }
        public int identity { get; set; }
        public string ModifiedDate { get; set; }
        /// <summary>
        /// ModifiedDate holds display text and ActualDate the DateTime value; nothing in this class
        /// keeps the two in step.
        /// </summary>
        public DateTime ActualDate { get; set; }
        public Visibility FolderVisibilty { get; set; }

        public FontWeight Fontweight { get; set; }
    }
}
