// Stand-in for the GUIAnimator asset: ScriptTutorial names its namespace but uses nothing from it.
namespace GUIAnimator { }
