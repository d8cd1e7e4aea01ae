// Stand-in for DOTween, which no registry here serves and which nothing in the game calls: only the
// namespace, so that SelectHandler's using stands.
namespace DG.Tweening { }
