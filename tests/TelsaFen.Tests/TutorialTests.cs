using System.Linq;
using System.Reflection;
using Example;
using TelsaFen.MeldaVel.Client.Scenes.Tutorial;
using TelsaFen.MeldaVel.Client.Settings;
using Xunit;
using Xunit.Abstractions;

namespace TelsaFen.Tests
{
  public class TutorialTests
  {
    private readonly ITestOutputHelper output;
    public TutorialTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>The overlay's bubble text ("" when hidden) and the name of the object its pointer is on ("" when none).</summary>
    private static string Overlay(string layer)
    {
      var tutorial = Front.At(layer).GetComponent<TutorialLayerBehaviour>();
      var bubble = Front.At(layer + "/bubbleObject").gameObject.activeInHierarchy ? Front.Text(layer + "/tutorialText") : "";
      var pointer = Front.At(layer + "/pointerBehaviour");
      var target = (PointerTargetEntity)typeof(TutorialPointerLayerBehaviour).GetField("currentTarget", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pointer.GetComponent<TutorialPointerLayerBehaviour>());
      return bubble + " -> " + (Front.At(layer + "/pointerObject").gameObject.activeInHierarchy && target != null ? target.SenderGameobject.name : "");
    }

    [Fact]
    public void Explore()
    {
      using (var game = new Game(start: false))
      {
        StorageImpl.Instance.TutorialComplete = false;
        StorageImpl.Instance.CompleteTutorialStep(4);
        StorageImpl.Instance.CompleteTutorialStep(15);
        TutorialScenarios.BattleIdCurrent = 2;
        game.Start();
        game.RunToScene("Main", 30);
        game.Run(1);
        output.WriteLine(game.Screen());
        foreach (var t in Host.FrontScene().GetRootGameObjects().SelectMany(r => r.GetComponentsInChildren<TutorialLayerBehaviour>(true))) output.WriteLine("TL " + t.name + " " + t.transform.parent?.name + " " + t.transform.parent?.parent?.name);
      }
    }
  }
}
