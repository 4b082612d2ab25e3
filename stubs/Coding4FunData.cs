// Stand-in for the namespace Coding4Fun.Phone.Controls.Data of the Coding4Fun phone toolkit, which
// CarModel.cs imports. The models use none of its types, so the namespace is empty here.
namespace Coding4Fun.Phone.Controls.Data
{
}
