/*
 * Shows a print preview by converting a FlowDocument into an in-memory XPS document and loading
 * its fixed pages into the DocumentViewer. The constructor hides the toolbar, starts the busy
 * animation and runs the package setup on a background task. Pagination, the viewer update and
 * hiding the animation are sent back to the UI thread.
 */
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// Interaction logic for UctPrintDialog.xaml
    /// </summary>
    public partial class UctPrintDialog : BaseUctFrm
    {
        /// <summary>
        /// Init
        /// </summary>
        /// <param name="doc"></param>
        public UctPrintDialog(FlowDocument doc)
        {
            InitializeComponent();
            ToolBar.Visibility = Visibility.Collapsed;
            AnimationConfig.Show();
            Task.Factory.StartNew(()=> { 
                
                Perview(doc);
            });
            
            
        }
        private void Perview(FlowDocument doc)
        {
            FlowDocument m_doc = doc;

            MemoryStream m_memoryStream = new MemoryStream();
            Package m_package = Package.Open(m_memoryStream, FileMode.Create, FileAccess.ReadWrite);

            Uri m_uri = new Uri("pack://InMemoryDocument.xps");
            // The URI is fixed, so any package still registered under it from an earlier preview
            // is removed first, because PackageStore.AddPackage throws when the URI is already in
            // use.
            PackageStore.RemovePackage(m_uri);
            PackageStore.AddPackage(m_uri, m_package);

            XpsDocument m_xpsDocument = new XpsDocument(m_package, System.IO.Packaging.CompressionOption.Fast, m_uri.AbsoluteUri);
            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(m_xpsDocument);

            // Writing the paginator and setting Document must happen on the dispatcher thread,
            // because the FlowDocument and the viewer belong to that thread.
            this.Dispatcher.Invoke(new Action(() =>
            {

                writer.Write(((IDocumentPaginatorSource)m_doc).DocumentPaginator);
                mainview.Document = m_xpsDocument.GetFixedDocumentSequence();

                m_xpsDocument.Close();
                AnimationConfig.Hide();

            }));


        }
    }
}
