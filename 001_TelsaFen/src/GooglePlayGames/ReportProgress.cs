/*
 * A delegate reporting progress for an ID, answering success through a callback.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.Native.PInvoke;
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
