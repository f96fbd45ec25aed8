using UnityEngine.UI;

/// <summary>
/// The boss introduction overlay: the test bench's taunt scene, with the continue button the game
/// selects, paging the conversation through GameController.HandleNextTauntSceneText.
/// </summary>
public class TauntScene : TauntSceneTest
{
    public Button continueBtn;

    public override void StartLevelPlaying()
    {
        GameController.Instance.HandleNextTauntSceneText();
    }
}
