// Stand-in for the FusionCharts ASP.NET helper, which no package registry serves. Written from
// the report pages' calls: it returns the HTML that embeds a chart file with its data. The chart
// files and the Flash player that draws them are a renderer and are not part of this project.
using System.Web;

namespace InfoSoftGlobal
{
    public static class FusionCharts
    {
        /// <summary>
        /// Returns an embed element for the chart file chartSWF, chartWidth by chartHeight, named
        /// chartId, whose flash variables carry strXML as the chart data, or strURL when strXML is
        /// empty.
        /// </summary>
        public static string RenderChart(string chartSWF, string strURL, string strXML, string chartId,
            string chartWidth, string chartHeight, bool debugMode, bool registerWithJS)
        {
            string data = string.IsNullOrEmpty(strXML) ? "&dataURL=" + HttpUtility.UrlEncode(strURL) : "&dataXML=" + HttpUtility.UrlEncode(strXML);
            string flashVars = "&chartWidth=" + HttpUtility.UrlEncode(chartWidth) + "&chartHeight=" + HttpUtility.UrlEncode(chartHeight)
                + "&debugMode=" + (debugMode ? "1" : "0") + "&registerWithJS=" + (registerWithJS ? "1" : "0") + data;
            return "<embed type=\"application/x-shockwave-flash\" src=\"" + HttpUtility.HtmlAttributeEncode(chartSWF)
                + "\" id=\"" + HttpUtility.HtmlAttributeEncode(chartId) + "\" name=\"" + HttpUtility.HtmlAttributeEncode(chartId)
                + "\" width=\"" + HttpUtility.HtmlAttributeEncode(chartWidth) + "\" height=\"" + HttpUtility.HtmlAttributeEncode(chartHeight)
                + "\" flashvars=\"" + HttpUtility.HtmlAttributeEncode(flashVars) + "\" quality=\"high\" />";
        }
    }
}
