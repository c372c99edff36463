using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class Status
{
    protected HtmlForm form1;
    protected Literal FCLiteral;
}
