using System.Security;
using System.Security.Permissions;

[assembly:SecurityPermission(SecurityAction.RequestMinimum, Unrestricted=true)]
[assembly:SecurityTransparent()]
