namespace GalviRiaCLI
{
    //delegate callback for eventhandler
    public delegate void OnJoinRoomEvent(int errorCode, string message);
    public delegate void OnRenderEvent();

    public delegate void OnAudioPreviewIntenseEvent(int intensity);

    public delegate void OnUpdateLocationsEvent();

    /// <summary>
    /// The raw struct is converted to VenueEventArgsCLI before handlers see it.
    /// </summary>
    public delegate void OnMediaEnableChangeEvent(VenueEventArgsCLI args); //need VenueEventArgsCLi to handle

    public delegate void OnLogoutEvent(string message);

    public delegate void OnCheckStartScreenEvent(bool canStart, string message);

    public delegate void OnWsDisconnetedEvent();

    public delegate void OnReconnectingEvent(int times, bool succeed);

    public delegate void OnAudioDeviceListInitedEvent();

    public delegate void OnGetAudioLevelEvent(int audiolevel);

    public delegate void OnLeaveRoomEvent(int localUserID, int errorCode);

    /// <summary>
    /// A media stream's quality score (0-10) changed; streamId names the stream.
    /// </summary>
    public delegate void OnScoreChangeEvent(string streamId, int score);
}
