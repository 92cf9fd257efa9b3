/*
 * Shows an about window whose rich text box switches between a credits document and a patent
 * notice. Each content button disables itself and enables the other. Credits are shown on opening,
 * and the Escape key or a left mouse button release closes the window. The patent notice ends with
 * a hyperlink whose address is passed to Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DE.Model;
using DE.View.Automation;
using System.Diagnostics;
using DE.Properties;
using DE.LocalResources;

namespace DE.View
{
    /// <summary>
    /// AboutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AboutDialog : Window
    {
        /// <summary>
        /// Static, so it is shared by all dialog instances. It records which content is showing and
        /// is set to true again by each new dialog.
        /// </summary>
        public static bool isShowCredit = true;
        public AboutDialog()
        {
            InitializeComponent();

            // Credits are already displayed, so their button starts disabled.
            BtnCredits.IsEnabled = false;
            isShowCredit = true;
            tbText.Document.Blocks.Clear();
            AddCreditContent();
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // 当按下ESC键的时候关闭窗体
            if (e.Key.ToString() == "Escape")
            {
                this.Close();
            }
        }
        /// <summary>
        /// Each content button clears and rebuilds the document, returns focus to the text box and
        /// swaps which button is enabled.
        /// </summary>
        private void BtnCredits_Click(object sender, RoutedEventArgs e)
        {
            isShowCredit = true;
            tbText.Document.Blocks.Clear();
            AddCreditContent();
            tbText.Focus();
            BtnCredits.IsEnabled = false;
            BtnPatent.IsEnabled = true;
        }

       
        private void BtnPatent_Click(object sender, RoutedEventArgs e)
        {
            isShowCredit = false;
            tbText.Document.Blocks.Clear();
            AddPatentContent();
            tbText.Focus();
            BtnCredits.IsEnabled = true;
            BtnPatent.IsEnabled = false;
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Joins the localized version label and the MainDataProxy version with one space; for
        /// example, a label of Version and a version of 2.0 give Version 2.0.
        /// </summary>
        public String VersionInfo
        {
            get
            {
                return MainWindowRes.STR_VERSION + " " + MainDataProxy.Instance.VersionInfo;
            }
        }

        private void AddPatentContent()
        {
            FlowDocument document = new FlowDocument();
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(DE.Properties.Resources.STR_PATENTANDLNTEXT);
            Run run = new Run("http://www.vendor.example/go/thirdparty");
            Hyperlink desLink = new Hyperlink(run);
            // The link is kept out of keyboard focus. Its click opens the same address through
            // ThirdPartyLink_Click.
            desLink.Focusable = false;
            desLink.Click += new RoutedEventHandler(ThirdPartyLink_Click);
            paragraph.Inlines.Add(desLink);
            paragraph.Inlines.Add(".");
            document.Blocks.Add(paragraph);
            tbText.Document = document;
        }

        /// <summary>
        /// Builds three paragraphs, each a bold heading followed by a newline and its
        /// comma-separated list of names, and replaces the box's document with them.
        /// </summary>
        private void AddCreditContent()
        {
            FlowDocument document = new FlowDocument();

            // Application Team:
            Paragraph paragraph1 = new Paragraph();
            paragraph1.Inlines.Add(new System.Windows.Documents.Bold(new Run("Application:")));
            paragraph1.Inlines.Add("\nAlex Arbor, Blake Birch, Casey Cedar, Dana Dune, Eli Elm, Finn Fern, Gale Grove, Hale Heath, Ira Isle, Jody Juniper, Kai Knoll, Lee Linden, Milo Moss, Noel North, Oren Oak");

            // Technology Team:
            Paragraph paragraph2 = new Paragraph();
            paragraph2.Inlines.Add(new System.Windows.Documents.Bold(new Run("Technology:")));
            paragraph2.Inlines.Add("\nPat Pine, Quinn Quarry, Reese River, Sage Stone, Tate Thorn, Uma Upland, Val Vale, Wren West, Xan Yarrow, Yael Yew, Zed Zephyr, Ash Arden, Bo Brook, Cal Cliff, Dee Dale, The CTS team, The Seattle T3 team");

            // Product Support Team:
            Paragraph paragraph3 = new Paragraph();
            paragraph3.Inlines.Add(new System.Windows.Documents.Bold(new Run("Support:")));
            paragraph3.Inlines.Add("\nEmery Field, Frankie Ford, Glen Garden, Harper Hill, Indy Ivy, Jules Jetty, Kit Kestrel, Lane Lake, Morgan Meadow, Nico Nettle, Ollie Orchard, Parker Pond, Rory Ridge, Sky Sparrow, Toby Trail, Umber Vane, Vic Willow, Winter Wood");

            document.Blocks.Add(paragraph1);
            document.Blocks.Add(paragraph2);
            document.Blocks.Add(paragraph3);
            tbText.Document = document;
        }
        private void ThirdPartyLink_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/go/thirdparty");
        }

      
    }
}
