/*
 * Manages four login-carousel image slots, each stored as a bare file name in a column of SysParam
 * (sLoginImage1 to sLoginImage4), with the files kept in the site folder /images/loginCarousel. On
 * the first request the page reads SysParam and points each Image control at its stored file.
 * Upload buttons save a file, show it and write its name into the slot's column. Remove buttons
 * delete the slot's file, blank the column and clear the Image. Results and errors reach the
 * browser as alert scripts written into the response.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using sysBaseDAL.common;

public partial class BRADELOR_BaseData_loginCarouselImages : System.Web.UI.Page
{
    /// <summary>
    /// Image1 to Image4 show the slots; the switch statements below pair each slot with its
    /// FileUpload, an upload button (Button1 to Button4) and a remove button (Button5 to Button8).
    /// </summary>
    protected Image Image1;
    protected Image Image2;
    protected FileUpload FileUpload1;
    protected Button Button1;
    protected Button Button5;
    protected FileUpload FileUpload2;
    protected Button Button2;
    protected Button Button6;
    protected Image Image3;
    protected Image Image4;
    protected FileUpload FileUpload3;
    protected Button Button3;
    protected Button Button7;
    protected FileUpload FileUpload4;
    protected Button Button4;
    protected Button Button8;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The database read runs only on the first request; on postbacks the handlers set the
        // Image URLs themselves.
        if (!IsPostBack)
        {
            sqlHelper sqhelper = new sqlHelper(
                    ConfigurationManager.ConnectionStrings["SysBase"].ConnectionString);
            // Any failure while reading is swallowed, so the page still renders with the images
            // its markup gives.
            try
            {
                // Only the first row is read. A NULL column turns into "" through ToString, so
                // that slot's Image is left unchanged.
                DataTable dt = sqhelper.getTableData("select top 1 sLoginImage1,sLoginImage2,sLoginImage3,sLoginImage4 from SysParam");
                if (dt.Rows.Count>0)
                {
                    string sImage1 =dt.Rows[0]["sLoginImage1"].ToString();
                    if(sImage1 !="")
                    {
                        Image1.ImageUrl = "/images/loginCarousel/" + sImage1;
                    }
                    string sImage2 =dt.Rows[0]["sLoginImage2"].ToString();
                    if(sImage2 !="")
                    {
                        Image2.ImageUrl = "/images/loginCarousel/" + sImage2;
                    }
                    string sImage3 =dt.Rows[0]["sLoginImage3"].ToString();
                    if(sImage3 !="")
                    {
                        Image3.ImageUrl = "/images/loginCarousel/" + sImage3;
                    }
                    string sImage4 =dt.Rows[0]["sLoginImage4"].ToString();
                    if(sImage4 !="")
                    {
                        Image4.ImageUrl = "/images/loginCarousel/" + sImage4;
                    }
                }
            }
            catch
            {

            }

        }
    }

    /// <summary>
    /// Shared upload handler. The sender's ID picks the slot; for example, Button3 maps to
    /// FileUpload3, Image3 and column sLoginImage3.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        Button btn = sender as Button;
        string btnId = btn.ID;//目前按钮的ID值
        string sFileUpload = "";//FileUpload对象的ID
        string sImage = "";//Image对象的ID
        string sLoginImage = "";//SysParam表里那些个字段

        switch (btnId)
        {
            case "Button1":
                sFileUpload = "FileUpload1";
                sImage = "Image1";
                sLoginImage = "sLoginImage1";
                break;
            case "Button2":
                sFileUpload = "FileUpload2";
                sImage = "Image2";
                sLoginImage = "sLoginImage2";
                break;
            case "Button3":
                sFileUpload = "FileUpload3";
                sImage = "Image3";
                sLoginImage = "sLoginImage3";
                break;
            case "Button4":
                sFileUpload = "FileUpload4";
                sImage = "Image4";
                sLoginImage = "sLoginImage4";
                break;
            default:
                break;
        }

        // If the FileUpload is not found, the handler ends without any message.
        Object o = Page.FindControl(sFileUpload);
        if (o != null)
        {
            FileUpload f1 = o as FileUpload;

            if (f1.HasFile)
            {
                string contentType = f1.PostedFile.ContentType.ToLower();
                string ext = Path.GetExtension(f1.FileName).ToLower();
                // Both checks must pass. "photo.PNG" sent as image/png gives ".png" and is
                // accepted, but the same file sent as application/octet-stream is rejected.
                if (contentType.Contains("image") && new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp" }.Contains(ext))
                {
                    // MapPath turns the site-root virtual folder into a physical path; the folder
                    // is created on the first upload if it is missing.
                    string imgFolder = Server.MapPath("/images/loginCarousel");
                    string fileName = f1.FileName;
                    if (!Directory.Exists(imgFolder))
                    {
                        //创建文件夹
                        Directory.CreateDirectory(imgFolder);
                    }

                    // The file keeps its client-side name, so an upload with the same name
                    // overwrites the earlier file. A slot's previous file is not removed here. If
                    // saving throws, the Image and the database stay unchanged.
                    try
                    {
                        //保存文件
                        f1.SaveAs(imgFolder + "//" + fileName);

                        //显示上传的图片
                        Object o2 = Page.FindControl(sImage);
                        if (o2 != null)
                        {
                            Image img1 = o2 as Image;
                            img1.ImageUrl = "/images/loginCarousel/" + fileName;
                        }

                        //修改数据表中的路径
                        sqlHelper sqhelper = new sqlHelper(
                            ConfigurationManager.ConnectionStrings["SysBase"].ConnectionString);
                        // The UPDATE has no WHERE clause, so it sets the column on every SysParam
                        // row. Single quotes are doubled to fit the SQL literal: a'b.jpg becomes
                        // 'a''b.jpg'.
                        string sql1 = "update SysParam set " + sLoginImage + "='" + fileName.Replace("'", "''") + "'";
                        sqhelper.commExec(sql1);

                    }
                    catch (Exception ex)
                    {
                        // Newlines in the message are turned into escape sequences so the alert's
                        // string literal stays on one script line.
                        Response.Write("<script>alert(\"" + ex.Message.Replace("\r\n", "\\r\\n").Replace("\n", "\\n") + "\")</script>");
                    }
                }
                else
                {
                    Response.Write("<script>alert('文件格式不正确！')</script>");
                    return;
                }
            }
            else
            {
                Response.Write("<script>alert('你还没有选择文件');</script>");
                return;
            }
        }

    }

    /// <summary>
    /// Shared remove handler, mapping Button5 to Button8 onto slots 1 to 4.
    /// </summary>
    protected void Button5_Click(object sender, EventArgs e)
    {
        Button btn = sender as Button;
        string btnId = btn.ID;//目前按钮的ID值
        string sImage = "";//Image对象的ID
        string sLoginImage = "";//SysParam表里那些个字段

        switch (btnId)
        {
            case "Button5":
                sImage = "Image1";
                sLoginImage = "sLoginImage1";
                break;
            case "Button6":
                sImage = "Image2";
                sLoginImage = "sLoginImage2";
                break;
            case "Button7":
                sImage = "Image3";
                sLoginImage = "sLoginImage3";
                break;
            case "Button8":
                sImage = "Image4";
                sLoginImage = "sLoginImage4";
                break;
            default:
                break;
        }

        sqlHelper sqhelper = new sqlHelper(
            ConfigurationManager.ConnectionStrings["SysBase"].ConnectionString);
        try
        {
            //获取要删除的老图片名
            string sql = "select top 1 " + sLoginImage + " from SysParam";
            DataTable dt = sqhelper.getTableData(sql);
            string imgName = "";
            if(dt.Rows.Count>0)
            {
                // This reads the first column of the first row, which is the only column selected.
                imgName = dt.Rows[0][0].ToString();
            }

            // An empty stored name shows "不存在图片" and changes nothing.
            if (imgName != "")
            {
                //老图片存放的路径
                string imgFolder = Server.MapPath("/images/loginCarousel");
                // The file is deleted only if it exists, but the column is cleared either way.
                if (File.Exists(imgFolder + "//" + imgName))
                {
                    //删除图片(先把该图片从指定的目录下删除)
                    File.Delete(imgFolder + "//" + imgName);

                }

                //修改数据库中的记录
                sql = "update SysParam set "+sLoginImage+"=''";
                // Once the column is blank, Page_Load skips this slot on later visits.
                sqhelper.commExec(sql);

                //隐藏图片(把要删除的那张从轮播上移除)
                Object o = Page.FindControl(sImage);
                if (o != null)
                {
                    Image img = o as Image;
                    // An empty ImageUrl clears the picture for this response.
                    img.ImageUrl = "";
                }

                Response.Write("<script>alert(\"删除成功！\")</script>");

            }
            else
            {
                Response.Write("<script>alert(\"不存在图片！\")</script>");
                return;
            }


        }
        catch (Exception ex)
        {
            // The message newlines are escaped the same way as in the upload handler.
            Response.Write("<script>alert(\"" + ex.Message.Replace("\r\n", "\\r\\n").Replace("\n", "\\n") + "\")</script>");
        }
    }
}
