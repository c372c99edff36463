using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class OnTime
{
    protected HtmlForm form1;
    protected Literal FCLiteral;
}
