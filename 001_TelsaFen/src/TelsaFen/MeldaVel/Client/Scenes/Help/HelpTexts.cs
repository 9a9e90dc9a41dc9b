/*
 * Provides the help and tutorial strings. Each one is looked up in the current message catalog,
 * and chosen words in it are wrapped in a rich-text color tag. Those words are looked up in the
 * catalog too, so the colored word matches the translated sentence. Words whose translation does
 * not appear in the translated sentence stay uncolored.
 */
using NGettext;

using TelsaFen.MeldaVel.Client.Util;

using HelpTextsImpl = TelsaFen.MeldaVel.Client.Scenes.Help.HelpTexts;


namespace TelsaFen.MeldaVel.Client.Scenes.Help {
  public static class HelpTexts {

    public static string Root1Text() {
      // Example, with a catalog that returns its input unchanged: "Hey! Welcome to League of
      // Arosaurs young <color=#FF8400>master</color>!".
      return GetString("Hey! Welcome to League of Arosaurs young master!")
          .Exclamate(GetString("master"));
    }

    public static string Root2Text() {
      return GetString("I'm Calfy. I will help you prepare to your amazing" +
          " adveture.").Exclamate(GetString("Calfy"), GetString("amazing"));
    }

    public static string Root3Text() {
      // Root3Text and Root10Text color no words.
      return GetString("Here's will be short sotry about LoA in several" +
          " frames...");
    }

    public static string Root4Text() {
      return GetString("Look! You've just received your first" +
          " creature and several magic abilities to fight your" +
          " opponents!")
          .Exclamate(GetString("creature"), GetString("abilities"));
    }

    public static string Root5Text() {
      return GetString("You can look through your current collection" +
          " of magic abilities and edit your creatures' fight deck.")
          .Exclamate(GetString("collection"));
    }

    public static string Root6Text() {
      return GetString("To collect new abilities you must trevel" +
          " through the world and discover treasure chests from Aroland.")
          .Exclamate(GetString("chests"), GetString("Aroland"));
    }

    public static string Root7Text() {
      return GetString("Once you inforced your creatures with mythical" +
          " abilities you ready to battle.")
          .Exclamate(GetString("battle"));
    }

    public static string Root8Text() {
      return GetString("When you fight your league opponents, you" +
          " receive battle experience.")
          .Exclamate(GetString("experience"));
    }

    public static string Root9Text() {
      return GetString("While fighting, you become stronger and" +
          " move up to the higer leagues with stonger opponents.")
          .Exclamate(GetString("leagues"));
    }

    public static string Root10Text() {
      return GetString("Let's try how your new magic abilities fit" +
          " your creature.");
    }

    public static string LeaguesRanksHelpText() {
      return GetString("By moving up to higher legues you open new" +
          " cards and fight with stronger opponents.")
          .Exclamate(GetString("leagues"), GetString("cards"),
              GetString("opponents"));
    }

    public static string CollectionRanksHelpText() {
      return GetString("When you upgrade your cards you earn collection" +
          " rank points. When you collect enough points you aquire next" +
          " rank and your creatures become stronger.")
          .Exclamate(GetString("cards"), GetString("points"),
              GetString("creatures"));
    }

    public static string CreatureDetailsHelpText() {
      return GetString("When rank of your collection increase creatures you" +
          " choose to play become stronger.")
          .Exclamate(GetString("rank"), GetString("collection"),
              GetString("stronger"));
    }

    public static string NotCompletedDeckText() {
      // The digit also goes through the catalog, so it is colored only where the translated
      // sentence contains the translated digit.
      return GetString("Your creature must have at least 8 abilities" +
          " for battle.")
          .Exclamate(GetString("8"));
    }

    public static string NotEnoughEnergyText() {
      return GetString("Your creature has not enough energy" +
          " for battle or travels. Energy refreshes with time, but you" +
          " can refresh it with gems.")
          .Exclamate("energy");
    }

    private static string GetString(string text) {
      return Messages.UnsafeInstance().Catalog.GetString(text);
    }

    /// <summary>
    /// Replaces every occurrence of each value, including inside longer words, applying the values
    /// in order to the running result. A value that is absent leaves the text unchanged. Example:
    /// Root6Text turns "chests" into "&lt;color=#FF8400&gt;chests&lt;/color&gt;" and then wraps
    /// "Aroland" the same way.
    /// </summary>
    private static string Exclamate(this string str, params string[] values) {
      var result = str;
      foreach (var item in values) {
        result = result.Replace(item, string.Format(ExclamationTextFmt, item));
      }

      return result;
    }

    /// <summary>
    /// A Unity UI rich-text tag with a fixed hex color; {0} receives the word.
    /// </summary>
    private const string ExclamationTextFmt = "<color=#FF8400>{0}</color>";
  } // class HelpTexts
}
