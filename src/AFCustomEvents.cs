/*
 * Holds string constants, each prefixed "af_", used as custom event names and parameter keys by
 * other code; nothing here sends them.
 */
using UnityEngine;

public class AFCustomEvents
{
    #region 중복 업데이트 방지...
    public const string D3_RETURNED = "af_d3_returned";
    #endregion

    #region 비디오 수령
    public const string VIDEO_RECEIVED = "af_video_received";
    #endregion

    public const string PLAY_3TIMES_OVER = "af_play_3times_over";
    public const string VIDEO_TYPE = "af_video_type";
    public const string PLAY_COUNT = "af_play_count";
}
