/// <summary>State of communication with a given remote.</summary>
public enum GvrConnectionState
{
    /// <summary>
    /// Values keep their default numbers 0 to 4 in declared order, so inserting or reordering
    /// members changes them.
    /// </summary>
    Disconnected,
    Scanning,
    Connecting,
    Connected,
    Error
}

/// <summary>Objects that implement this interface respond to gaze events.</summary>
public interface IGvrGazeResponder
{
    /// <summary>The object is being gazed at.</summary>
    void OnGazeEnter();

    /// <summary>The object is no longer being gazed at.</summary>
    void OnGazeExit();

    /// <summary>The object is being gazed at and was clicked on.</summary>
    void OnGazeTrigger();
}
