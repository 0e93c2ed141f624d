/*
 * Writes the result of the stp_DTCStatus stored procedure as plain text when the page is first
 * loaded. Parameters come from the plain query string, from a Base64 "enct" value (type 1) or from
 * a TDES-decrypted "enct" value (type 2), and each parsed set is logged with DBPWD masked. The TWS
 * product returns the first result table as the procedure gives it, filtered by dealer and group.
 * Any other product gets its rows projected onto the fixed colSeq columns.
 * FECommonMethod.ProcessDataTable turns the table into the response text, and exceptions are
 * logged and answered with status 500.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using FT.TradingBL;
using FT.GenericBL;
using System.Collections.Specialized;
using FT;

public partial class FrontEnd_DToCStatus : System.Web.UI.Page
{
    string DBIP = "";
    string DBName = "";
    string DBUID = "";
    string DBPWD = "";
    string PRODUCTNAME = "";
    string DEALERID = "";
    string GROUPID = "";
    /// <summary>
    /// Default column and row separators handed to ProcessDataTable; request values colsep and
    /// rowsep replace them after trimming.
    /// </summary>
    string colsep = "~";
    string rowsep = "##";
    string strRes = string.Empty;
    DataTable dtNew = new DataTable();
    /// <summary>
    /// Names of the columns copied, in this order, in the non-TWS path; each name is trimmed at its
    /// ends only, so the inner spaces in "Dealer    Id" stay, and a name the result lacks throws,
    /// which ends in status 500.
    /// </summary>
    string colSeq = "Action Code|Dealer Group|Dealer    Id|Client Category|Client Group|Client Id|ActivePassive";
    /// <summary>
    /// Active parameter set; starts empty and is replaced by whichever source DToCStatus selects.
    /// </summary>
    NameValueCollection nvQS = new NameValueCollection();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks skip the lookup and write nothing.
        if (!Page.IsPostBack)
        {
            DToCStatus();
        }
    }
    public bool DToCStatus()
    {
        // When "param" is present, the whole lookup is skipped and the method returns true with an
        // empty response.
        if (Request.QueryString["param"] == null)
        {
            try
            {
                string type = Request.QueryString["type"];
                // Parameters are read from enct only for type 1 or 2 with an enct value; any other
                // type, or a missing enct, falls back to the plain query string.
                if (type == "1" || type == "2")
                {
                    if (Request.QueryString["enct"] != null)
                    {
                        string strEncrypted = Request.QueryString["enct"];

                        if (type == "1")
                        {
                            string data = string.Empty;
                            byte[] b = null;

                            // Text that is not valid Base64 leaves b null, so data stays empty,
                            // nvQS has no keys and every field keeps its default, which also
                            // selects the non-TWS path.
                            try
                            {
                                b = Convert.FromBase64String(strEncrypted);
                            }
                            catch { }

                            if (b != null)
                            {
                                data = System.Text.Encoding.ASCII.GetString(b);
                            }
                            nvQS = HttpUtility.ParseQueryString(data);
                            ErrorLog.WriteLog("DToCStatus.aspx", "3.DToCStatusParameter", MaskPassword(nvQS));
                        }
                        else if (type == "2")
                        {
                            nvQS = HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(strEncrypted, ConfigManager.WAVE_API_KEY));
                            ErrorLog.WriteLog("DToCStatus.aspx", "2.DToCStatusParameter", MaskPassword(nvQS));
                        }
                    }
                    else
                    {
                        nvQS = Request.QueryString;
                        ErrorLog.WriteLog("DToCStatus.aspx", "1.Backworrd Compatible", MaskPassword(nvQS));
                    }
                }
                else
                {
                    nvQS = Request.QueryString;
                    ErrorLog.WriteLog("DToCStatus.aspx", "1.Backworrd Compatible", MaskPassword(nvQS));
                }

                // Each key is optional: a missing key keeps the field's initial value, and a
                // present value is trimmed.
                if (nvQS["DBIP"] != null)
                {
                    DBIP = (nvQS["DBIP"].Trim());
                }

                if (nvQS["DBName"] != null)
                {
                    DBName = (nvQS["DBName"].Trim());
                }

                if (nvQS["DBUID"] != null)
                {
                    DBUID = (nvQS["DBUID"].Trim());
                }

                if (nvQS["DBPWD"] != null)
                {
                    DBPWD = (nvQS["DBPWD"].Trim());
                }

                if (nvQS["PRODUCTNAME"] != null)
                {
                    PRODUCTNAME = (nvQS["PRODUCTNAME"].Trim());
                }

                if (nvQS["DEALERID"] != null)
                {
                    DEALERID = (nvQS["DEALERID"].Trim());
                }

                if (nvQS["GROUPID"] != null)
                {
                    GROUPID = (nvQS["GROUPID"].Trim());
                }

                if (nvQS["colsep"] != null)
                {
                    colsep = (nvQS["colsep"].Trim());
                }

                if (nvQS["rowsep"] != null)
                {
                    rowsep = (nvQS["rowsep"].Trim());
                }

                string[] columnNames = colSeq.Trim().Split(new Char[] { '|' });
                // A colSeq with no pipe yields a single name and adds no columns.
                if (columnNames.Length > 1)
                {
                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        dtNew.Columns.Add(columnNames[i].Trim());
                    }
                }
                string connectionString = GenericConfigManager.ODIN_CONN_STRING;
                Page.Response.ContentType = "text/plain";

                // TWS passes DEALERID and GROUPID as procedure arguments; every other product
                // calls the procedure without arguments.
                if (PRODUCTNAME == "TWS")
                {
                    var dbObj = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(connectionString, true);
                    var dataSet = dbObj.ExecuteDataSet("stp_DTCStatus", DEALERID, GROUPID);
                    // Only Tables[0] is read; an empty result falls through to return true with
                    // nothing written, the message being kept only in strRes.
                    if (dataSet != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        strRes = FECommonMethod.ProcessDataTable(dataSet.Tables[0], colsep, rowsep);
                        Page.Response.Write(strRes);
                        return true;
                    }
                    else
                    {
                        strRes = "No record found";
                    }
                }
                else
                {
                    var dbObj = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(connectionString, true);
                    var dataSet = dbObj.ExecuteDataSet("stp_DTCStatus");
                    if (dataSet != null && dataSet.Tables[0].Rows.Count > 0)
                    {
                        // Row j is added before it is filled, so dtNew.Rows[j] is that new row;
                        // for example, 3 result rows give 3 rows of the 7 colSeq values, copied by
                        // name.
                        for (int j = 0; j < dataSet.Tables[0].Rows.Count; j++)
                        {
                            DataRow drNew = dtNew.NewRow();
                            dtNew.Rows.Add(drNew);
                            for (int i = 0; i < columnNames.Length; i++)
                            {
                                dtNew.Rows[j][columnNames[i].Trim()] = dataSet.Tables[0].Rows[j][columnNames[i].Trim()];
                            }
                        }

                        strRes = FECommonMethod.ProcessDataTable(dtNew, colsep, rowsep);
                        Page.Response.Write(strRes);
                        return true;
                    }
                    else
                    {
                        strRes = "No record found";
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the log; the caller only sees status 500 and
                // false.
                LogWriter.WriteLog("DToCStatus.aspx", "Page_Load", ex.ToString(), "FE");
                Page.Response.StatusCode = 500;
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a writable copy so masking never changes the source collection, since
    /// Request.QueryString is read-only; the result is query-string text such as
    /// "DBUID=u&amp;DBPWD=****".
    /// </summary>
    private static string MaskPassword(NameValueCollection qs)
    {
        NameValueCollection copy = HttpUtility.ParseQueryString(string.Empty);
        if (qs != null)
        {
            copy.Add(qs);
        }
        // Only DBPWD is replaced; every other value is logged as received.
        if (copy["DBPWD"] != null)
        {
            copy["DBPWD"] = "****";
        }
        return copy.ToString();
    }
}
