// Stand-in for the DOTween tweening library's namespace (DG.Tweening): the scripts import it but
// call nothing in it.
namespace DG.Tweening
{
    public static class DOTween { }
}
