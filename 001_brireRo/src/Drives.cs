/*
 * Holds display data for drive list entries and picks a WPF data template for each entry from its
 * Heading text. It also adds an Exception extension that pulls a line number out of the stack
 * trace, returning 0 whenever that fails.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Management;
using System.Windows.Ink;

namespace brireRo
{
    public class Drives
    {
        public string DriveName { get; set; }
        public string Name { get; set; }
        public string Heading { get; set; }
        public BitmapImage Cover { get; set; }
        public string Drivetype { get; set; }
        public string Drivespace { get; set; }
        public int progressvalue { get; set; }
        public string ProgressColor { get; set; }
        public string Oslabel { get; set; }
        public string Time { get; set; }
        public string FullPath { get; set; }
    }

    public class DriveListDataTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            var el = container as System.Windows.FrameworkElement;
            Drives objDrive = item as Drives;

            if (objDrive != null)
            {
                // Headings are matched exactly and case-sensitively; any other heading, including
                // null, gets template2. FindResource throws if the key is not found.
                if ((objDrive.Heading == "Select Drive") || (objDrive.Heading == "External Drives"))
                    return el.FindResource("template1") as System.Windows.DataTemplate;
                else if (objDrive.Heading == "Recovery Session")
                    return el.FindResource("template3") as System.Windows.DataTemplate;
                else
                    return el.FindResource("template2") as System.Windows.DataTemplate;
            }
            // Items that are not Drives get no template from this selector.
            return null;
        }
    }

    public static class ExceptionHelper
    {
        public static int LineNumber(this Exception e)
        {
            int linenum = 0;
            try
            {
                linenum = Convert.ToInt32(e.StackTrace.Substring(e.StackTrace.LastIndexOf(":line") + 5));
            }
            catch
            {

            }
            return linenum;
        }
    }
}
