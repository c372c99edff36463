using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebPartPages;
using System.ComponentModel;

namespace FastPMOSite.BelroVikReportsViewer
{
    /// <summary>
    /// Fast SharePoint Report Viewer
    /// This web part shows a report or chart page in a frame
    /// </summary>
    [XmlRoot("FastPMOSite")]
    public class BelroVikReportsViewer : Microsoft.SharePoint.WebPartPages.WebPart
    {
        /// <summary>
        /// Gets or sets the current report or chart url
        /// </summary>
        [WebBrowsable(true),
        Personalizable(PersonalizationScope.Shared),
        WebPartStorage(Storage.Shared),
        FriendlyName("ChartUrl"),
        Category("BelroVik"),
        Description("Enter the URL for the BelroVik report or chart.")]
        public string ChartURL
        {
            get { return url; }
            set { url = value; }
        }

        //destination/default URL
        string url = defaultUrl;
        /// <summary>
        /// With an empty default the frame renders with an empty src until an editor sets the URL.
        /// </summary>
        private const string defaultUrl = "";

        /// <summary>
        /// Initialize the WebPart when adding the WebPart for the first time
        /// </summary>
        public BelroVikReportsViewer()
        {
        }

        /// <summary>
        /// Create child controls to display in the WebPart
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }
        /// <summary>
        /// Called to render the WebPart contents
        /// </summary>
        /// <param name="writer">HtmlTextWriter to write to</param>
        protected override void Render(HtmlTextWriter writer)
        {
            this.EnsureChildControls();
            // Only http, https or relative URLs reach the frame; any other scheme is replaced by
            // an empty source.
            string src = IsHttpOrRelativeUrl(url) ? url : string.Empty;
            writer.Write("<iframe src=\"" + HttpUtility.HtmlAttributeEncode(src) + "\" width=\"100%\" height=\"100%\" frameborder=\"0\"></iframe>");
        }

        private static bool IsHttpOrRelativeUrl(string value)
        {
            // Empty input counts as relative and yields an empty frame source.
            if (string.IsNullOrEmpty(value)) return true;
            int colon = value.IndexOf(':');
            // No colon means there is no scheme, so the URL is relative.
            if (colon < 0) return true;
            int delimiter = value.IndexOfAny(new char[] { '/', '?', '#' });
            // A colon after the first slash, query or fragment mark belongs to the path or query,
            // not to a scheme, as in "page?t=1:2".
            if (delimiter >= 0 && delimiter < colon) return true;
            StringBuilder scheme = new StringBuilder();
            foreach (char c in value.Substring(0, colon))
            {
                // Control characters and spaces are dropped so a scheme broken up by tabs or
                // newlines is still checked by its real name.
                if (c > ' ') scheme.Append(c);
            }
            string name = scheme.ToString();
            return string.Equals(name, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
        }
    }
}
