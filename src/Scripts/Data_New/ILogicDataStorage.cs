/// <summary>
/// 로직 데이터 테이블 하나를 읽어 들이는 저장소
/// </summary>
public interface ILogicDataStorage
{
    void Load(string path);

    void Load(PList plist);
}
