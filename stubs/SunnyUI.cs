// Stand-in for Sunny.UI, a control library that no registry here serves: the plug-in form only
// imports its namespace.
namespace Sunny.UI
{
}
