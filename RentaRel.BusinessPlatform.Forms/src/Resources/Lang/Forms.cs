/*
 * Gives typed access to the forms core's localized message texts. Each property looks its own name
 * up as a key in the Forms resources of this assembly, through one ResourceManager that is created
 * on first use, under the culture held in Culture. Only the manager is kept; every read of a
 * property looks its text up again, so a change of Culture takes effect on the next read.
 */
namespace RentaRel.BusinessPlatform.Forms.Resources.Lang
{
  /// <summary>
  /// The texts of the forms core (messages of its data access), from Forms.resx.
  /// </summary>
  public static class Forms
  {
    /// <summary>
    /// Left null until ResourceManager is first read, then reused by every text property.
    /// </summary>
    private static global::System.Resources.ResourceManager s_resourceManager;

    /// <summary>
    /// Passed to each lookup; when null, ResourceManager uses the current thread's UI culture. It
    /// is static, so setting it changes the texts for every caller.
    /// </summary>
    public static global::System.Globalization.CultureInfo Culture { get; set; }

    /// <summary>
    /// The base name must match the full name of the embedded resources; if it does not, each
    /// GetString throws MissingManifestResourceException instead of returning a text.
    /// </summary>
    public static global::System.Resources.ResourceManager ResourceManager =>
      s_resourceManager ?? (s_resourceManager = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Forms.Resources.Lang.Forms", typeof(Forms).Assembly));

    /// <summary>
    /// Each property below uses its own name as the key, so renaming a resource entry means
    /// changing the string here too, since lookups match case exactly. A key found in no culture's
    /// resources yields null.
    /// </summary>
    public static string BladPrzyPobieraniuElementuDanychPodWskazanaSciezka => ResourceManager.GetString("BladPrzyPobieraniuElementuDanychPodWskazanaSciezka", Culture);

    public static string BladPrzyPobieraniuWartosciPolaPodWskazanaSciezka => ResourceManager.GetString("BladPrzyPobieraniuWartosciPolaPodWskazanaSciezka", Culture);

    public static string BladPrzyWykonywaniuOperacjiDELETEDlaKontrolki => ResourceManager.GetString("BladPrzyWykonywaniuOperacjiDELETEDlaKontrolki", Culture);

    public static string BladPrzyWykonywaniuOperacjiSETDlaKontrolki => ResourceManager.GetString("BladPrzyWykonywaniuOperacjiSETDlaKontrolki", Culture);

    public static string FacadeNieUdaloSieUtworzycObiektuFasady => ResourceManager.GetString("FacadeNieUdaloSieUtworzycObiektuFasady", Culture);

    public static string LoadElementPustyObiektFasady => ResourceManager.GetString("LoadElementPustyObiektFasady", Culture);

    public static string NiePodanoSciezkiDlaPobraniaElementuDanychKontrolka0 => ResourceManager.GetString("NiePodanoSciezkiDlaPobraniaElementuDanychKontrolka0", Culture);

    public static string NiePodanoSciezkiDlaPobraniaWartosciPolaKontrolka0 => ResourceManager.GetString("NiePodanoSciezkiDlaPobraniaWartosciPolaKontrolka0", Culture);

    public static string NiePrzekazanoZrodlaDanychDlaOperacjiDELETEKontrolki => ResourceManager.GetString("NiePrzekazanoZrodlaDanychDlaOperacjiDELETEKontrolki", Culture);

    public static string NiePrzekazanoZrodlaDanychDlaOperacjiSETKontrolki0 => ResourceManager.GetString("NiePrzekazanoZrodlaDanychDlaOperacjiSETKontrolki0", Culture);

    public static string NieUdaloSiePobracTEntityTypeDlaPodanejStrukturyDanych0 => ResourceManager.GetString("NieUdaloSiePobracTEntityTypeDlaPodanejStrukturyDanych0", Culture);

    public static string NieWczytanoElementuDanych => ResourceManager.GetString("NieWczytanoElementuDanych", Culture);

    public static string NieWczytanoElementuDanychDlaStrukturyDanych0IElementu1Typ2 => ResourceManager.GetString("NieWczytanoElementuDanychDlaStrukturyDanych0IElementu1Typ2", Culture);

    public static string NieZnalezionoOdpowiedniegoTypuDoUtworzeniaKontrolkiODefinicjiTypu0 => ResourceManager.GetString("NieZnalezionoOdpowiedniegoTypuDoUtworzeniaKontrolkiODefinicjiTypu0", Culture);

    public static string NiepUdaloSieWyliczycBezwzglednejSciezkiDlaKontrolki0OZrodleDanych1 => ResourceManager.GetString("NiepUdaloSieWyliczycBezwzglednejSciezkiDlaKontrolki0OZrodleDanych1", Culture);

    public static string OperacjaDELETEKontrolka0ZrodloDanych1 => ResourceManager.GetString("OperacjaDELETEKontrolka0ZrodloDanych1", Culture);

    public static string OperacjaSETKontrolka0ZrodloDanych1 => ResourceManager.GetString("OperacjaSETKontrolka0ZrodloDanych1", Culture);

    public static string PobieranieElementuDanychKontrolka0Sciezka1 => ResourceManager.GetString("PobieranieElementuDanychKontrolka0Sciezka1", Culture);

    public static string PobieranieWartosciPolaKontrolka0Sciezka1 => ResourceManager.GetString("PobieranieWartosciPolaKontrolka0Sciezka1", Culture);

    /// <summary>
    /// Like the others, this reads the resources anew on each access rather than keeping the text.
    /// </summary>
    public static string SaveElementPustyObiektFasady => ResourceManager.GetString("SaveElementPustyObiektFasady", Culture);
  }
}
