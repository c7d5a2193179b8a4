// Stand-in for Facebook's SDK: MenuManager only has `using Facebook.Unity;` and calls nothing of
// it, so the namespace is all there is.
namespace Facebook.Unity
{
}
