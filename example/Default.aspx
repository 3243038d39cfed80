<%@ Page Language="C#" CodeFile="Default.aspx.cs" Inherits="ExamplePage" %>
<html>
<body>
    <form id="form" runat="server">
    </form>
</body>
</html>
