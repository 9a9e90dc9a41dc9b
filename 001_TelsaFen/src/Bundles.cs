/// <summary>
/// Bundle identifier constants; Current resolves to the same string as Root.
/// </summary>
public static class Bundles
{
    public const string Root = "com.telsafen.meldavel.root";
    
    public const string Current = Root;
}
