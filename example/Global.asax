<%@ Application Inherits="com.obrivia.ids.WebApplication" %>
