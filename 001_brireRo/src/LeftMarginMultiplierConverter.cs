/*
 * Turns a tree item's nesting depth into a left margin for WPF bindings. GetDepth climbs the
 * visual tree through GetParent, counting enclosing tree items, and the converter multiplies that
 * count by Length.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace brireRo
{
	public static class TreeViewItemExtensions
	{
		public static int GetDepth(this TreeViewItem item)
		{
			TreeViewItem parent;
			while ((parent = GetParent(item)) != null)
			{
				return GetDepth(parent) + 1;
			}
			return 0;
		}

		private static TreeViewItem GetParent(TreeViewItem item)
		{
			var parent = System.Windows.Media.VisualTreeHelper.GetParent(item);

			// Skips visuals that are neither items nor the tree, such as panels and presenters;
			// reaching the TreeView gives null, which ends the count.
			while (!(parent is TreeViewItem || parent is TreeView))
			{
				parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
			}

			return parent as TreeViewItem;
		}
	}
	public class LeftMarginMultiplierConverter : IValueConverter
	{
		public double Length { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var item = value as TreeViewItem;
			if (item == null)
				return new Thickness(0);

			// With Length 19, a grandchild item has depth 2 and gets a 38-unit left margin.
			return new Thickness(Length * item.GetDepth(), 0, 0, 0);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
