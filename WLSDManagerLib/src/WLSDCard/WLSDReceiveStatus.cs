using System;

namespace WLSDManagerLib.WLSDCard
{
    /// <summary>
    /// 受信状態（受信プログラムからIWLSDServiceHost.Reportで報告される）
    /// </summary>
    [Serializable]
    public class WLSDReceiveStatus
    {
    }
}
