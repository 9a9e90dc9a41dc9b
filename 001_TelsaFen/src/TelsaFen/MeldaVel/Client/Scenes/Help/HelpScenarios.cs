/*
 * Builds the ten-step root tutorial as a new queue in display order. Each text is resolved through
 * the catalog at call time, ready for HelpLayerBehaviour.Render.
 */
using System.Collections.Generic;

namespace TelsaFen.MeldaVel.Client.Scenes.Help {
  public class HelpScenarios {
    public static Queue<string> RootTutorialScenario() {
      return new Queue<string>(new[] {
        HelpTexts.Root1Text(),
        HelpTexts.Root2Text(),
        HelpTexts.Root3Text(),
        HelpTexts.Root4Text(),
        HelpTexts.Root5Text(),
        HelpTexts.Root6Text(),
        HelpTexts.Root7Text(),
        HelpTexts.Root8Text(),
        HelpTexts.Root9Text(),
        HelpTexts.Root10Text()
      });
    }
  } // class HelpScenarios
}
