/*
 * Holds one node of a tree of file entries: name, extension, size, offset, category and icon,
 * along with expansion, selection and check state, and a list of child nodes that forms the tree
 * below it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace brireRo
{
    public class EvmeraSettingsNode
    {
        /// <summary>
        /// Returns the very list held in _children, so changes made through either name are shared.
        /// </summary>
        public List<EvmeraSettingsNode> Children { get { return _children; } }

        public List<EvmeraSettingsNode> _children = new List<EvmeraSettingsNode>();

        public bool IsExpanded { get; set; }

        public string FileExtension { get; set; }

        public string FileDescription { get; set; }

        public int FileOffset { get; set; }

        public int FileCategory { get; set; }

        public UInt64 FileSize { get; set; }

        public String FileName { get; set; }

        public UInt32 FileScanner { get; set; }

        public int FileUserType { get; set; }

        public int FileFallsinCat { get; set; }

        public int FileIsSelected { get; set; }

        public bool IsSelected = false;

        public String FileTitle { get; set; }

        /// <summary>
        /// Nullable, so it can hold a third, unset state besides true and false.
        /// </summary>
        public bool? IsChecked { get; set; }

        public bool? IsCheck { get; set; }

        public int Sno { get; set; }

        public ImageSource SystemIcon { get; set; }
    }
}
