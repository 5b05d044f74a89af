namespace gallenex
{
    public partial class _Default
    {
        protected global::System.Web.UI.WebControls.LinkButton lnkHome;
        protected global::System.Web.UI.WebControls.LinkButton lnkABout;
        protected global::System.Web.UI.WebControls.LinkButton lnkContact;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl social;
        protected global::System.Web.UI.WebControls.ImageButton TruthSocialIcon;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl mailinglist;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl membercontainer;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.Button btnEmail;
        protected global::System.Web.UI.WebControls.ImageButton TwitterXIcon;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl statusContainer;
        protected global::System.Web.UI.WebControls.Label lblStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl intro;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl contactsection;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl merch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl about;
        protected global::System.Web.UI.WebControls.Button btnAboutClose;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl news;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Timestamp;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle0More;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle0Close;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl article0;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle1More;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle1Close;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl article1;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle2More;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle2Close;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl article2;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle3More;
        protected global::System.Web.UI.WebControls.LinkButton lnkArticle3Close;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl article3;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl testdiv;
    }
}
