/// <summary>
/// 에셋번들 다운로드 진행 정보
/// </summary>
public class AssetBundleDownLoadProgressInfo
{
    /// <summary>받은 새 번들 수</summary>
    public int current;
    /// <summary>받아야 할 새 번들 수</summary>
    public int total;
    /// <summary>지금 받는 번들의 진행률 (0~1)</summary>
    public float currentProgress;
    /// <summary>지금 받는 번들의 크기</summary>
    public float currentSize;
    /// <summary>지금 받는 번들이 캐시에 없는 새 버전인지</summary>
    public bool isNewVersion;
}
