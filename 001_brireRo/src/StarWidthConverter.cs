/*
 * Computes the width left for a ListView's unsized column: the ListView's Width minus every
 * GridView column with a set width, minus five.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace brireRo
{
	public class StarWidthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var Listview = value as ListView;
			double availableSpace = Listview.Width;
			GridView gv = Listview.View as GridView;
			for (int i = 0; i < gv.Columns.Count; i++)
			{
				// Auto-sized columns report NaN and take nothing, so Width 500 with columns 100,
				// NaN and 150 returns 245.
				if (!Double.IsNaN(gv.Columns[i].Width))
					availableSpace -= gv.Columns[i].Width;
			}
			return availableSpace - 5f;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return null;
		}
	}
}
