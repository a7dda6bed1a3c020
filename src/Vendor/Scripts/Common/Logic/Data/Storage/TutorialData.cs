using System;
using System.Collections.Generic;

/// <summary>
/// 튜토리얼 테이블 데이터 구조
/// </summary>
[Serializable]
public class TutorialData
{
    #region public member data

    public int id;
    public string title;            //제목
    public string desc;             //설명
    public int group;               //그룹
    public int pre_tutorial;        //이전 튜토리얼, 없을수도 있음
    public int type;                //타입
    public int type_count;          //타입별 횟수
	public List<string> icons;			// 아이콘

	// 1 : 주점 오픈, 2 : 수동, 3 : 쇼핑, 4 : 보물창고, 5 : 장비도감, 6 : 계정, 7 : 특성, 8 : 스테이지맵보기, 9 : 영웅도감, 0 : 바로가기 없음
	public int move_ui;

	public int reward_type;				//완료보상 타입
    public int reward_id;           //재화가 아닌 보상들의 ID(장비,영웅)
    public double reward_count;         //재화보상 수

    #endregion

	/// <summary>
	/// id stays 0 here. TutorialDataStorage sets it from the row key.
	/// </summary>
	public static TutorialData LoadFromPlist(PList plist)
    {
        var data = new TutorialData();
        data.title = (string) plist["title"];
        data.desc = (string) plist["desc"];
        data.group = (int) plist["group"];
        data.pre_tutorial = (int) plist["pre_tutorial"];
        data.type = (int) plist["type"];
        data.type_count = (int) plist["type_count"];

		data.icons = new List<string>();
		// Reads icon_1 to icon_4 and keeps only non-empty ones. A row with only icon_1 and icon_3
		// gives a two-item list, so list indexes do not match icon numbers.
		for ( int i = 1; i <= 4; ++i )
		{
			string icon = (string) plist[string.Format( "icon_{0}", i )];
			if ( string.IsNullOrEmpty( icon ) == false )
			{
				data.icons.Add( icon );
			}
		}

        data.move_ui = (int)plist["move_ui"];
        data.reward_type = (int)plist["reward_type"];
        data.reward_id = (int)plist["reward_id"];
        data.reward_count = (double) plist["reward_count"];

        return data;
    }
}
