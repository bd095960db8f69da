// src/Bridge.cs, a data file, names these UI namespaces in its usings without using them; here they are
// declared empty so that it compiles without WPF.
namespace System.Windows { }
namespace Microsoft.Web.WebView2.Core { }
namespace Microsoft.Web.WebView2.Wpf { }
