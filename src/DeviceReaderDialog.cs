using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Online;

namespace _3S.ElreVia.DeviceReader
{
    /// <summary>
    /// Shows each product of the product information with the value read from the device.
    /// </summary>
    internal class DeviceReaderDialog : Form
    {
        internal readonly ListView _productListView = new ListView();

        public DeviceReaderDialog()
        {
            Text = Strings.DeviceReader;
            Width = 480;
            Height = 320;
            _productListView.Dock = DockStyle.Fill;
            _productListView.View = View.Details;
            _productListView.FullRowSelect = true;
            _productListView.Columns.Add(Strings.ProductName, 240);
            _productListView.Columns.Add(Strings.ProductCode, 90);
            _productListView.Columns.Add(Strings.Value, 90);
            Controls.Add(_productListView);
        }

        /// <summary>
        /// Reads the value of every product code from the device, keeping the UI alive while the
        /// read runs. Returns false when the read ends with an exit code other than 0.
        /// </summary>
        public bool Initialize(IProgressCallback progressCallback, IOnlineDevice21 onlineDevice)
        {
            XmlDocument productInfo = new XmlDocument();
            productInfo.LoadXml(ProductInfoHelper.Instance().GetProductInfo());
            XmlNodeList products = productInfo.SelectNodes("//Product");
            SortedDictionary<uint, uint> productCodeDict = new SortedDictionary<uint, uint>();
            foreach (XmlElement product in products)
            {
                productCodeDict[Convert.ToUInt32(product.GetAttribute("Code"))] = 0;
            }

            OnlineDeviceHelper.BeginRunScriptDelegate runScript = OnlineDeviceHelper.Instance().beginRunScriptDelegate;
            IAsyncResult asyncResult = runScript.BeginInvoke(onlineDevice, ref productCodeDict, null, null);
            while (!asyncResult.AsyncWaitHandle.WaitOne(50))
            {
                Application.DoEvents();
            }
            if (runScript.EndInvoke(ref productCodeDict, asyncResult) != 0)
            {
                return false;
            }

            foreach (XmlElement product in products)
            {
                string code = product.GetAttribute("Code");
                _productListView.Items.Add(new ListViewItem(new string[] { product.GetAttribute("Name"), code, productCodeDict[Convert.ToUInt32(code)].ToString() }));
            }
            return true;
        }
    }
}
