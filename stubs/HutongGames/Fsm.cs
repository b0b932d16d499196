// Stand-in of the visual-scripting plug-in's Fsm class, so that UpdateHelper builds.
namespace HutongGames.PlayMaker
{
	public class Fsm
	{
	}
}
