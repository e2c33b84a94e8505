/*
 * Supplies product information text, preferring a copy downloaded once from a fixed server address
 * and falling back to an embedded resource.
 */
using System.Net;
using System.IO;
using System.Text;
using System;

namespace _3S.ElreVia.DeviceReader
{
    class ProductInfoHelper
    {
        private static ProductInfoHelper _productInfoHelper = null;
        private static string PRODUCT_INFO_URL = "https://store.vendor.example/ftp_download/vendor/product/300000/ProductInfo.xml";
        private static int REQUEST_TIMEOUT = 5000;
        private string _productInfoFromServer;

        /// <summary>
        /// Downloads once, with a 5000 ms request timeout, and reads the response as UTF-8; any
        /// exception leaves the field null.
        /// </summary>
        private ProductInfoHelper()
        {
            try
            {
                HttpWebRequest httpWebRequest = WebRequest.Create(PRODUCT_INFO_URL) as HttpWebRequest;
                httpWebRequest.Timeout = REQUEST_TIMEOUT;
                HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                using (StreamReader reader = new StreamReader(httpResponse.GetResponseStream(), Encoding.UTF8))
                {
                    _productInfoFromServer = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                _productInfoFromServer = null;
            }
        }

        /// <summary>
        /// The download happens on the first Instance call. Later calls reuse that result, even a
        /// failed one, without retrying.
        /// </summary>
        public static ProductInfoHelper Instance()
        {
            if (_productInfoHelper == null)
            {
                _productInfoHelper = new ProductInfoHelper();
            }
            return _productInfoHelper;
        }

        /// <summary>
        /// Returns the embedded resource when the download failed or returned empty text.
        /// </summary>
        public string GetProductInfo()
        {
            if (string.IsNullOrEmpty(_productInfoFromServer))
            {
                return Resources.ProductInfo;
            }
            else
            {
                return _productInfoFromServer;
            }
        }
    }
}
