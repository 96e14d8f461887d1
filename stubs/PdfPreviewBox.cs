// Stand-in for the PDF viewer control that the previewer drives through PDFPreviewer.PdfPath; no PDF
// renderer is served here. It points a browser control at the file, which shows the PDF wherever the
// browser has a PDF reader. An empty path shows a blank page, which lets go of the previous file.
using System;
using System.Windows.Controls;

namespace PdfPreview
{
    public class PdfPreviewBox : ContentControl
    {
        private WebBrowser browser = new WebBrowser();
        private string pdfPath = "";

        public PdfPreviewBox()
        {
            Content = browser;
        }

        public string PdfPath
        {
            get { return pdfPath; }
            set
            {
                pdfPath = value;
                if (string.IsNullOrEmpty(value))
                    browser.Navigate("about:blank");
                else
                    browser.Navigate(new Uri(value));
            }
        }
    }
}
