using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class ListItemReport
{
    protected HtmlForm form1;
    protected DropDownList ddlProject;
    protected DropDownList ddlStatus;
    protected Button btnSubmit;
    protected Repeater Repeater1;
}
