<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="BRADELOR_BaseData_loginCarouselImages.aspx.cs" Inherits="BRADELOR_BaseData_loginCarouselImages" %>
<!DOCTYPE html>
<html>
<head>
    <title>登录轮播图片</title>
</head>
<body>
    <form id="form1" runat="server">
        <div><asp:Image ID="Image1" runat="server" /><asp:FileUpload ID="FileUpload1" runat="server" /><asp:Button ID="Button1" runat="server" Text="上传" OnClick="Button1_Click" /><asp:Button ID="Button5" runat="server" Text="删除" OnClick="Button5_Click" /></div>
        <div><asp:Image ID="Image2" runat="server" /><asp:FileUpload ID="FileUpload2" runat="server" /><asp:Button ID="Button2" runat="server" Text="上传" OnClick="Button1_Click" /><asp:Button ID="Button6" runat="server" Text="删除" OnClick="Button5_Click" /></div>
        <div><asp:Image ID="Image3" runat="server" /><asp:FileUpload ID="FileUpload3" runat="server" /><asp:Button ID="Button3" runat="server" Text="上传" OnClick="Button1_Click" /><asp:Button ID="Button7" runat="server" Text="删除" OnClick="Button5_Click" /></div>
        <div><asp:Image ID="Image4" runat="server" /><asp:FileUpload ID="FileUpload4" runat="server" /><asp:Button ID="Button4" runat="server" Text="上传" OnClick="Button1_Click" /><asp:Button ID="Button8" runat="server" Text="删除" OnClick="Button5_Click" /></div>
    </form>
</body>
</html>
