/*
 * Runs the competition screen. DisplayView switches between six child panels by ViewState, leaving
 * only the matching one active, and then refreshes the visible ones. From the list the player
 * enters one of two modes. Monster attack fetches ranking data, checks the party, and swaps the
 * normal dungeon for a monster attack dungeon. Pet war uploads the player's pet party to the
 * ranking service when no ranking record exists, reuses or requests a saved opponent list, and
 * builds a pet dungeon holding both players. Both entry flows stop the normal dungeon and make the
 * swap inside the game UI's screen-effect callback, while the screen is covered. Initialize must
 * run first so the pet war view can call back into DisplayOpponentView.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using PelbeLor.Library;
using System.Security.Cryptography;
using SPAS = PelbeLor.Library.TMonoSingleton<SPASUnity.SPASUnityManager>;
using SSL = PelbeLor.Library.TMonoSingleton<LogicDataManager>;
using SSU = PelbeLor.Library.TMonoSingleton<UserManager>;

public class UICompetitionView : MonoBehaviour 
{
    #region ViewState
    /// <summary>
    /// 재림상단 화면 상태
    /// </summary>
    public enum ViewState
    {
        /// <summary>
        /// Each value matches one panel toggled in DisplayView; MonsterAttackPartyMember is also
        /// the state used for pet war party editing.
        /// </summary>
        List,  //던전 목록
        MonsterAttack,  //몬스터 습격
        MonsterAttackPartyMember,  // 파티 편성
        PlayUIs,  //몬스터 습격 플레이 UI
        PetWarDetail,  //펫대전 상세 뷰
        PetWarPlayUIs,  //펫대전 플레이 UI
    };
    #endregion

    #region Methods
    /// <summary>
    /// 초기화.
    /// </summary>
    public void Initialize()
    {
        m_monsterAttackView.Initialize();
        m_petWarView.Initialize();
        // Pet war opponent selection reaches this class only through this delegate, so the pet war
        // view cannot start a match before Initialize has run.
        m_petWarView.DisplayOpponentView = DisplayOpponentView;
    }

    /// <summary>
    /// Refreshes only panels whose GameObject is active. DisplayView calls this right after
    /// toggling, so a newly shown panel is refreshed at once.
    /// </summary>
    public void RefreshView()
    {
        if (m_monsterAttackView.gameObject.activeSelf)
        {
            //몬스터 습격 최고점수 갱신
            m_monsterAttackView.RefreshView();
        }

        if (m_petPartyView.gameObject.activeSelf)
        {
            m_petPartyView.RefreshCells();
        }

        if (m_playView.gameObject.activeSelf)
        {
            m_playView.RefreshView();
        }

        if (m_petWarView.gameObject.activeSelf)
        {
            m_petWarView.RefreshView();
        }

        if (m_petWarPlayView.gameObject.activeSelf)
        {
            m_petWarPlayView.RefreshView();
        }
    }

    #region Navigation
    /// <summary>
    /// Returns true when the press was handled here by switching panels. Returns false so the
    /// caller handles it on the list, during either play view, or when this object is inactive.
    /// Checks run in order and the first active panel decides.
    /// </summary>
    public bool OnBackPressed()
    {
        if (gameObject.activeSelf)
        {
            if (m_objectCompetitionList.gameObject.activeSelf)
            {
                return false;
            }
            else if (m_monsterAttackView.gameObject.activeSelf)
            {
                DisplayView(ViewState.List);
                return true;
            }
            else if (m_petWarView.gameObject.activeSelf)
            {
                DisplayView(ViewState.List);
                return true;
            }
            else if (m_petWarPlayView.gameObject.activeSelf)
            {
                return false;
            }
            else if (m_petPartyView.gameObject.activeSelf)
            {
                closePetPartyView();
                return true;
            }
            else if (m_playView.gameObject.activeSelf)
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// 화면을 전환합니다.
    /// </summary>
    /// <param name="state"></param>
	public void DisplayView(UICompetitionView.ViewState state) 
    {
        // Every panel compares against the same state, so one call both hides the previous panel
        // and shows the new one; nothing else needs to be turned off first.
        m_objectCompetitionList.gameObject.SetActive(state == ViewState.List);
        m_monsterAttackView.gameObject.SetActive(state == ViewState.MonsterAttack);
        m_petPartyView.gameObject.SetActive(state == ViewState.MonsterAttackPartyMember);
        m_playView.gameObject.SetActive(state == ViewState.PlayUIs);
        m_petWarView.gameObject.SetActive(state == ViewState.PetWarDetail);
        m_petWarPlayView.gameObject.SetActive(state == ViewState.PetWarPlayUIs);

        RefreshView();
    }

    /// <summary>
    /// 몬스터 습격 파티편성 닫기 버튼을 눌렀을 때 호츌됩니다.
    /// </summary>
    public void OnClickMonsterAttackPetPartyCloseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null, 1f, -1f, false, 0f);
        closePetPartyView();
    }

    /// <summary>
    /// 파티 편성 창 닫기 뷰 처리
    /// </summary>
    private void closePetPartyView()
    {
        // With unsaved edits, navigation waits for the popup answer. Without them, the same
        // routing runs at once in the else branch.
        if (m_petPartyView.CheckPartyChanged())
        {
            // 편성이 변경되었을 경우 팝업 표시
            PopupViewDelegate del = new PopupViewDelegate();
            del.ButtonClicked += (index) =>
            {
                // Button 1 saves; this branch does no navigation of its own.
                if (index == 1)
                {
                    // 저장
                    m_petPartyView.SaveButton();
                }
                else
                {
                    // Any other button calls Initialize on the editor, throwing away the pending
                    // edits, before routing away.
                    m_petPartyView.Initialize();
                    // 나가기
                    switch (m_petPartyView.GetCurrentDungeonType())
                    {
                        // Editing the monster attack party returns to the monster attack panel.
                        case DungeonType.kMonsterAttack:
                            DisplayView(ViewState.MonsterAttack);
                            break;

                        default:
                            // For the pet party, an empty party goes back to the list. Otherwise
                            // the player's ranking is fetched and findPetWarOpponentsInformation
                            // opens the pet war detail panel.
                            if (m_petPartyView.CheckEmptyParty() == true)
                            {
                                DisplayView(ViewState.List);
                            }
                            else
                            {
                                SSU.Instance.userRanking.GetMyRankingInfo("petwar_season2", (result) =>
                                {
                                    findPetWarOpponentsInformation(result);
                                });
                            }

                            break;
                    }
                    
                }
            };
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                SSL.Instance.StringBagStorage.GetString("popup_title_currentpartychanged")
                ,
                SSL.Instance.StringBagStorage.GetString("popup_desc_currentpartychanged")
                ,
                del
                , true, false);
        }
        else
        {
            switch (m_petPartyView.GetCurrentDungeonType())
            {
                // Same routing as the popup's exit path, taken directly because nothing changed.
                case DungeonType.kMonsterAttack:
                    DisplayView(ViewState.MonsterAttack);
                    break;

                default:
                    if (m_petPartyView.CheckEmptyParty() == true)
                    {
                        DisplayView(ViewState.List);
                    }
                    else
                    {
                        SSU.Instance.userRanking.GetMyRankingInfo("petwar_season2", (result) =>
                        {
                            findPetWarOpponentsInformation(result);
                        });
                    }
                    break;
            }
        }
    }

    #endregion

    #region MonsterAttack

    /// <summary>
    /// 몬스터 습격 버튼 클릭.
    /// </summary>
    public void OnClickMonsterAttackButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null, 1f, -1f, false, 0f);
        DisplayMonsterAttackView();
    }

    public void DisplayMonsterAttackView()
    {
        // The panel opens only after this ranking request succeeds; the trailing 1 and 3 are
        // passed through to the request unchanged.
        SSU.Instance.userRanking.RequestTotalRankingInfo(
            "monsterattack_season2",
            "monsterattackrankingtype_season2",
            "defaultrankingtype_season2", (success, error) =>
        {
                if (success == true)
                {
                    DisplayView(ViewState.MonsterAttack);
                }
                else
                {
                    // The message key is built from the error name, "popup_desc_" plus
                    // error.ToString(), and the view then falls back to the list.
                    TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                        SSL.Instance.StringBagStorage.GetString("popup_desc_information")
                        ,
                        SSL.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null, false, false);
                    DisplayView(ViewState.List);
                }
        }, 1, 3);
    }

    /// <summary>
    /// 몬스터 습격 게임 닫기 버튼 클릭.
    /// </summary>
    public void OnClickMonsterAttackViewCloseButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null, 1f, -1f, false, 0f);
        DisplayView(ViewState.List);
    }

    /// <summary>
    /// 몬스터 습격 파티 편성 버튼
    /// </summary>
    public void OnClickPartyButton()
    {
        // ChangeDungeonType runs before Initialize so the editor loads the monster attack party
        // rather than whichever party it showed last.
        m_petPartyView.ChangeDungeonType(DungeonType.kMonsterAttack);
        m_petPartyView.Initialize();
        DisplayView(ViewState.MonsterAttackPartyMember);
    }

    /// <summary>
    /// 몬스터 습격 참가 버튼
    /// </summary>
    public void OnClickJoinButton()
    {
        // Joining is allowed only while the normal dungeon is current; from any other dungeon a
        // tooltip is shown instead.
        if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
        {
            // Party ids of 0 are dropped, and more than one remaining id lets the player join
            // without a prompt. Example: ids [5,0,0,9] filter to [5,9], a count of 2, so the
            // player joins directly; [5,0,0,0] leaves a count of 1 and shows the party popup.
            List<ulong> creatureIds = SSU.Instance.playerPartyData.PartyMembers[DungeonType.kMonsterAttack].creatureIds.FindAll((x) => x != 0);
            if (creatureIds.Count > 1)
            {
                joinMonsterAttack();
            }
            else
            {
                PopupViewDelegate del = new PopupViewDelegate();
                del.ButtonClicked += (buttonIndex) =>
                {
                    // Button 1 opens the party editor for monster attack; any other button joins
                    // with the current party anyway.
                    if (buttonIndex == 1)
                    {
                        m_petPartyView.ChangeDungeonType(DungeonType.kMonsterAttack);
                        m_petPartyView.Initialize();
                        DisplayView(ViewState.MonsterAttackPartyMember);
                    }
                    else
                    {
                        joinMonsterAttack();
                    }
                };
                TMonoSingleton<UIManager>.Instance.PopupController.DisplaySpecialDungeonPartyInfoPopup(del, true, string.Empty);
            }
        }
        else
        {
            TooltipTextComponent.DrawTooltipText(SSL.Instance.StringBagStorage.GetString("ui_desc_specialdungeonrestrictionfunction"));
        }
    }

    /// <summary>
    /// 몬스터 습격 참가
    /// </summary>
    private void joinMonsterAttack()
    {
        // The normal dungeon is stopped before the screen effect starts, and the whole dungeon
        // swap runs in the effect's callback.
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        //일반 던전 멈추기
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Stop();

        gameui.OpenScreenEffect(() =>
        {
            //일반 던전 마무리
            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ChangeState(DungeonState.kOutro, false);

            //기존 몬스터들 싹둑 삭제
            TMonoSingleton<MonsterGroupManager>.Instance.ClearMonsterRenderers();

            //더미 던전으로 교체
            DungeonType prevType = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType();
            // prevType is read while the normal dungeon is still current, before SetCurrentDungeon
            // replaces it, so ChangeUserParty below receives the old dungeon type.
            DungeonMonsterAttack monsterAttackDungeon = DungeonFactory.CreateDungeon(DungeonType.kMonsterAttack) as DungeonMonsterAttack;
            TMonoSingleton<DungeonManager>.Instance.SetCurrentDungeon(monsterAttackDungeon);
            monsterAttackDungeon.UpdateTeamBuff();
            // The new dungeon's creatures are placed under the same parent transform the normal
            // dungeon's renderer uses.
            monsterAttackDungeon.GetRenderer().SetCreatureParent(TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().GetRenderer().GetCreatureParent());
            monsterAttackDungeon.GenerateDefaultEnemyPlayer();
            monsterAttackDungeon.SetUser(SSU.Instance.userPlayer);

            gameui.DisplayRewardBox(false, 0f);
            //유저 파티버프 데이터 변경함
            SSU.Instance.ChangeUserParty(prevType, DungeonType.kMonsterAttack, SSU.Instance.playerPartyData.PartyMembers[DungeonType.kMonsterAttack].creatureIds);
            // 죽은 몬스터 UI표시

            gameui.DrawCurrentPartyMemeberDiedCreature();

            monsterAttackDungeon.StartDungeonPassive();
            
            DisplayView(ViewState.PlayUIs);
            
            gameui.ShowUI();

            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().StopFever();

            // The intro state is entered only after the panels and UI are set up.
            // CloseScreenEffect then uncovers the screen, and the start effect plays once it has
            // closed.
            monsterAttackDungeon.ChangeState(DungeonState.kIntro, false);

            gameui.CloseScreenEffect(() =>
            {
                 gameui.PlayStartMonsterAttackEffect(()=>
                 {
                 });
            });
        });
    }

    /// <summary>
    /// 강제 종료 버튼
    /// </summary>
    public void OnClickForceFinishButton()
    {
        // The cast gives null when the current dungeon is not a monster attack dungeon, so the
        // button then does nothing.
        DungeonMonsterAttack monsterAttackDungeon = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon() as DungeonMonsterAttack;
        if (monsterAttackDungeon != null)
        {
            monsterAttackDungeon.ForceFinishDungeon();
        }
    }

    public void OnClickForceOutDungeonButton()
    {
        DungeonMonsterAttack monsterAttackDungeon = PelbeLor.Library.TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon() as DungeonMonsterAttack;
        if (monsterAttackDungeon != null)
        {
            monsterAttackDungeon.ForceOutDungeon();
        }
    }

    public void OnClickPetDungeonForceFinishButton()
    {
        // Same guard for the pet dungeon: the press is ignored unless the current dungeon is a
        // DungeonPet.
        DungeonPet dungeon = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon() as DungeonPet;
        if (dungeon != null)
        {
            dungeon.ForceFinishDungeon();
        }
    }

    public void OnClickPetDungeonForceOutDungeonButton()
    {
        DungeonPet dungeon = TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon() as DungeonPet;
        if (dungeon != null)
        {
            dungeon.ForceOutDungeon();
        }
    }

    /// <summary>
    /// 하단 버튼 체인지
    /// </summary>
    /// <param name="isFinishButtonEnabled"></param>
    public void ChangePlayBottomButton(bool isFinishButtonEnabled)
    {
        // Exactly one of the two bottom buttons is visible: finish when the flag is true, leave
        // when it is false.
        m_objectForceFinishDungeonButton.SetActive(isFinishButtonEnabled);
        m_objectForceOutDungeonButton.SetActive(!isFinishButtonEnabled);
    }

    public void ChangePetPlayBottomButton(bool isFinishButtonEnabled)
    {
        // Same one-of-two switch for the pet dungeon's bottom buttons.
        m_objectForceFinishPetDungeonButton.SetActive(isFinishButtonEnabled);
        m_objectForceOutPetDungeonButton.SetActive(!isFinishButtonEnabled);
    }
    #endregion

    #region PetWar
    public void OnClickPetWarButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null, 1f, -1f, false, 0f);
        DisplayPetWarView();
    }

    public void DisplayPetWarView()
    {
        // Uses the same rule as monster attack: more than one nonzero id in the pet party is
        // needed to proceed.
        List<ulong> creatureIds = SSU.Instance.playerPartyData.PartyMembers[DungeonType.kPet].creatureIds.FindAll((x) => x != 0);
        if (creatureIds.Count > 1)
        {
            SSU.Instance.userRanking.GetMyRankingInfo("petwar_season2", (result) =>
            {
                // A null result means no ranking record. The party is uploaded first, then
                // opponents are searched with the same null result, so the search score falls back
                // to the default.
                if (result == null)
                {
                    updatePetWarRankingData(() =>
                    {
                        findPetWarOpponentsInformation(result);
                    });
                }
                else
                {
                    findPetWarOpponentsInformation(result);
                }
            });
        }
        else
        {
            PopupViewDelegate del = new PopupViewDelegate();
            del.ButtonClicked += (buttonIndex) =>
            {
                // Only button 1 acts, by opening the pet party editor; other buttons just close
                // the popup.
                if (buttonIndex == 1)
                {
                    m_petPartyView.ChangeDungeonType(DungeonType.kPet);
                    m_petPartyView.Initialize();
                    DisplayView(ViewState.MonsterAttackPartyMember);
                }
            };
            TMonoSingleton<UIManager>.Instance.PopupController.DisplaySpecialDungeonPartyInfoPopup(del, false, SSL.Instance.StringBagStorage.GetString("popup_desc_party_none2"));
        }
    }

    private void updatePetWarRankingData(Action taskDone)
    {
        // Builds the upload data straight from the shared pet party list.
        List<ulong> petIds = SSU.Instance.playerPartyData.PartyMembers[DungeonType.kPet].creatureIds;
        DSClientData.PetWarUserData userData = new DSClientData.PetWarUserData();
        userData.nickname = SPAS.Instance.Nickname;
        for (int i = 0; i < petIds.Count; ++i)
        {
            // Slot 0 and empty slots (id 0) are not uploaded.
            if (i == 0) continue;
            if (petIds[i] != 0)
            {
                DSClientData.PetWarPetInfo info = new DSClientData.PetWarPetInfo();
                // The pet is looked up by its instance id, and its data id, level and grade are
                // copied into the upload record.
                Pet petData = SSU.Instance.userPet.FindPet(petIds[i]);
                info.dataId = petData.id;
                info.level = petData.level;
                info.grade = petData.grade;
                info.passiveIds = new List<int>();
                info.passiveLevels = new List<int>();
                // Passives with id 0 are left out. Ids and levels are appended together, so index
                // p in both lists describes the same passive.
                for (int p = 0; p < petData.passives.Count; p++)
                {
                    if (petData.passives[p].id != 0)
                    {
                        info.passiveIds.Add(petData.passives[p].id);
                        info.passiveLevels.Add(petData.passives[p].level);
                    }
                }
                userData.petInfos.Add(info);
            }
        }

        // With no pets to upload, nothing is sent and taskDone runs immediately.
        if (userData.petInfos.Count > 0)
        {
            SSU.Instance.userRanking.GetMyRankingInfo("petwar_season2",
            (result) =>
            {
                // The score sent is pvp_score_default when the player has no ranking record, and 0
                // otherwise.
                double score = result == null ? SSL.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_default : 0;
                SSU.Instance.userRanking.RequestRankingMatchDataSave("petwar_season2", DSClientData.UserPetWarMatchData.EncodeData(userData), score,
                    (success, error) =>
                    {
                        // On failure an alert is shown and taskDone is not called, so the flow
                        // that asked for the upload stops here.
                        if (success)
                        {
                            if (taskDone != null)
                                taskDone();
                        }
                        else
                        {
                            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                                SSL.Instance.StringBagStorage.GetString("popup_desc_information")
                                ,
                                SSL.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null, false, false);
                        }
                });

            });
        }
        else
        {
            if (taskDone != null)
                taskDone();
        }
    }
    private void findPetWarOpponentsInformation(SPASProtocol.RankingInfo myRankingInfo)
    {
        // The opponent list saved on the client is reused unless it is missing, was matched at or
        // before the last ranking reset, is empty, or every fought flag differs from Noting,
        // meaning each opponent already has a result. In those cases a new list is requested.
        DSClientData.PetWarOpponentListData matchData = ClientSaveData.LoadPetWarOpponentListData();
        //리셋 시간 이전에 만들어진 정보면, 다시 생성
        if (matchData == null || 
            matchData.matchingTime <= TMonoSingleton<ClientTimeManager>.Instance.GetBeforeRankingResetTime(ContentsType.kPetWar) ||
            matchData.matchDataList.Count == 0 ||
            matchData.foughtFlagList.TrueForAll((x) => x != MatchingResultType.Noting))
        {
            double minScore = SSL.Instance.GlobalValueDataStorage.GlobalValueData.pvp_score_default;
            // Without a ranking record the player is matched at the default score.
            double myScore = myRankingInfo != null ? myRankingInfo.Score : minScore;
            double defaultScore = SSL.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_score_range;
            double addScore = SSL.Instance.GlobalValueDataStorage.GlobalValueData.pvp_match_score_range_add;
            int maxSearchCount = 5; ;
            int minOpponentCount = 3;
            // The lower bound is the absolute value of myScore minus the range, and the upper
            // bound is myScore plus the range. Example: myScore 1000 and range 200 search from 800
            // to 1200. addScore, 5 and 3 are passed on unchanged.
            SSU.Instance.userRanking.RequestOpponents("petwar_season2",
                Math.Abs(myScore - defaultScore), myScore + defaultScore, addScore, maxSearchCount, minOpponentCount,
                (success, opponents, error) =>
                {
                    // PlayerNotMatched is handled like success, so the list is still built and
                    // filled with bots. Any other error shows an alert and leaves the current
                    // panel.
                    if (success || error == SPASProtocol.RequestErrorType.PlayerNotMatched)
                    {
                        matchData = new DSClientData.PetWarOpponentListData();
                        matchData.matchingTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                        if (opponents != null && opponents.Count > 0)
                        {
                            List<MatchingResultType> flagList = new List<MatchingResultType>();
                            // Each opponent gets one Noting flag, kept index-aligned with
                            // matchDataList. Each is stamped with the current UTC time, which
                            // DisplayOpponentView later compares with the reset time.
                            for (int i = 0; i < opponents.Count; ++i)
                            {
                                flagList.Add(MatchingResultType.Noting);
                                DSClientData.UserPetWarMatchData data = new DSClientData.UserPetWarMatchData(opponents[i]);
                                data.time = TMonoSingleton<ClientTimeManager>.Instance.UtcTime;
                                matchData.matchDataList.Add(data); 
                            }

                            matchData.foughtFlagList = flagList;
                            matchData.isBot = false;
                        }
                        else
                        {
                            List<MatchingResultType> flagList = new List<MatchingResultType>();
                            int botCount = SSL.Instance.PetWarBotDataStorage.PetWarBotDataDict.Count;

                            // The integer Random.Range excludes its upper bound, so startIndex
                            // lies in 1..botCount-1. realIndex wraps into 1..botCount. Example:
                            // botCount 5 and startIndex 4 give bots 5, 1, 2.
                            int startIndex = UnityEngine.Random.Range(1, botCount);

                            // The bot fallback always yields exactly three opponents, each
                            // starting unfought.
                            for (int i = 0; i < 3; ++i)
                            {
                                int realIndex = ((startIndex + i) % botCount) + 1;
                                matchData.matchDataList.Add(CommonLogic.GenerateBotData(realIndex));
                                flagList.Add(MatchingResultType.Noting);
                            }

                            matchData.foughtFlagList = flagList;
                            matchData.isBot = true;
                        }

                        // The new list is saved before it is shown, so later visits reuse it until
                        // one of the regeneration conditions above holds.
                        ClientSaveData.SavePetWarOpponentListData(matchData);
                        m_petWarView.SetOpponentIds(matchData);
                        DisplayView(ViewState.PetWarDetail);
                    }
                    else
                    {
                        TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                                SSL.Instance.StringBagStorage.GetString("popup_desc_information")
                                ,
                                SSL.Instance.StringBagStorage.GetString(string.Format("popup_desc_{0}", error.ToString())), null, false, false);
                    }
            });
        }
        else
        {
            // The reused list goes to the detail panel without any server request.
            m_petWarView.SetOpponentIds(matchData);
            DisplayView(ViewState.PetWarDetail);
        }

    }

    public void OnClickClosePetDetailView()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null, 1f, -1f, false, 0f);
        DisplayView(ViewState.List);
    }

    public void OnClickClosePetOpponentView()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null, 1f, -1f, false, 0f);
        DisplayView(ViewState.PetWarDetail);
    }

    public void OnClickPetWarPartyButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null, 1f, -1f, false, 0f);
        m_petPartyView.ChangeDungeonType(DungeonType.kPet);
        m_petPartyView.Initialize();
        DisplayView(ViewState.MonsterAttackPartyMember);
    }

    public void DisplayOpponentView(DSClientData.UserPetWarMatchData matchData, bool isBot)
    {
        //리셋 시간 이전에 만들어진 정보면, 다시 생성
        if (matchData.time < ClientTimeManager.Instance.GetBeforeRankingResetTime(ContentsType.kPetWar))
        {
            // An opponent stamped before the last ranking reset is not played. DisplayPetWarView
            // runs again instead and rechecks the saved list against the reset time.
            DisplayPetWarView();
            return;
        }

        // A pet war can start only from the normal dungeon; otherwise a tooltip is shown.
        if (TMonoSingleton<DungeonManager>.Instance.GetCurrentDungeon().GetDungeonType() == DungeonType.kNormal)
        {
            List<ulong> petIds = SSU.Instance.playerPartyData.PartyMembers[DungeonType.kPet].creatureIds.FindAll((x) => x != 0);
            // More than one nonzero pet id is required; otherwise a popup offers, on button 1, to
            // open the pet party editor.
            if (petIds.Count > 1)
            {
                StartPetWarJoin(matchData, isBot);
            }
            else
            {
                PopupViewDelegate del = new PopupViewDelegate();
                del.ButtonClicked += (buttonIndex) =>
                {
                    if (buttonIndex == 1)
                    {
                        m_petPartyView.ChangeDungeonType(DungeonType.kPet);
                        m_petPartyView.Initialize();
                        DisplayView(ViewState.MonsterAttackPartyMember);
                    }
                };
                TMonoSingleton<UIManager>.Instance.PopupController.DisplaySpecialDungeonPartyInfoPopup(del, false, SSL.Instance.StringBagStorage.GetString("popup_desc_party_none2"));
            }
        }
        else
        {
            TooltipTextComponent.DrawTooltipText(SSL.Instance.StringBagStorage.GetString("ui_desc_specialdungeonrestrictionfunction"));
        }
    }

    public void StartPetWarJoin(DSClientData.UserPetWarMatchData matchData, bool isBot)
    {
        // At least one pet dungeon ticket is required; with none, an alert is shown and nothing
        // else happens.
        DSClientData.DungeonTicketInfo ticketInfo = SSU.Instance.GetDungeonTicketInfo(DungeonType.kPet);
        if (ticketInfo.current > 0)
        {
            bool needWarningPopup = false;
            List<ulong> petIds = SSU.Instance.playerPartyData.PartyMembers[DungeonType.kPet].creatureIds;
            // Scans the party slots after slot 0 and skips ids with no pet found. The first pet
            // whose CanRevive returns true lets the join go ahead. If none does, the join-failed
            // popup is shown.
            for (int i = 0; i < petIds.Count; ++i)
            {
                if (i == 0) continue;
                Pet pet = SSU.Instance.userPet.FindPet(petIds[i]);
                if (pet != null && pet.CanRevive())
                {
                    needWarningPopup = true;
                    break;
                }
            }

            if (needWarningPopup)
            {
                joinPetWar(matchData, isBot);
            }
            else
            {
                TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                    SSL.Instance.StringBagStorage.GetString("popup_title_petwarjoinfailed1")
                    , 
                    SSL.Instance.StringBagStorage.GetString("popup_desc_petwarjoinfailed1"), null, false, false);
            }
        }
        else
        {
            TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup(
                SSL.Instance.StringBagStorage.GetString("popup_desc_information")
                , 
                SSL.Instance.StringBagStorage.GetString("popup_desc_notenoughdungeonticket"), null, false, false);
        }
    }

    public void joinPetWar(DSClientData.UserPetWarMatchData matchData, bool isBot)
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_navigation), null, 1f, -1f, false, 0f);
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;
        //일반 던전 멈추기
        TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().Stop();

        // 매칭 인디케이터 추가
        UIIndicator.Display(true, false);

        gameui.OpenScreenEffect(() =>
        {
            // The matching indicator shown before the effect is hidden once the screen is covered.
            // The ticket is then consumed inside this callback, so it is spent only once the swap
            // actually begins.
            UIIndicator.Display(false, true);

            //펫대전 티켓 소모
            consumePetWarTicket();
            //일반 던전 마무리
            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().ChangeState(DungeonState.kOutro, false);

            //기존 몬스터들 싹둑 삭제
            TMonoSingleton<MonsterGroupManager>.Instance.ClearMonsterRenderers();

            // The current party is disabled and passive targets are recomputed before the pet
            // dungeon is built.
            SSU.Instance.DisableCurrentParty();
            SSU.Instance.userPlayer.userPassive.UpdateCurrentPassiveTargets();

            //던전 셋팅
            DungeonPet newDungeon = DungeonFactory.CreateDungeon(DungeonType.kPet) as DungeonPet;
            // Match data is attached before the dungeon becomes current.
            newDungeon.SetMatchData(matchData, isBot);
            TMonoSingleton<DungeonManager>.Instance.SetCurrentDungeon(newDungeon);
            newDungeon.UpdateTeamBuff();
            newDungeon.GetRenderer().SetCreatureParent(TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().GetRenderer().GetCreatureParent());


            //유저 정보 파싱
            PlayerInfo userInfo = getPetPlayerInfo(DungeonType.kPet);
            // The user side is built from the pet party. Creatures are added before
            // setPetPassiveTargets because that method walks the creature group.
            Player user = PlayerFactory.CreatePlayer(userInfo);
            user.GetCreatureGroup().AddCreature(userInfo.creatureInfos, true);
            setPetPassiveTargets(user);

            newDungeon.SetUser(user);
            //상대 정보 파싱
            PlayerInfo opponentInfo = getOpponentPetPlayerInfo(matchData, isBot);
            // The opponent side is built from the decoded match data in the same order: create,
            // add creatures, then set passive targets.
            Player opponent = PlayerFactory.CreatePlayer(opponentInfo);
            opponent.GetCreatureGroup().AddCreature(opponentInfo.creatureInfos, true);
            setPetPassiveTargets(opponent);
            newDungeon.SetEnemy(opponent);

            gameui.DrawCurrentPartyMemeberDiedCreature();

            gameui.SetBattleText();
            gameui.DisplayRewardBox(false, 0f);

            newDungeon.StartDungeonPassive();

            DisplayView(ViewState.PetWarPlayUIs);

            gameui.ShowUI();

            TMonoSingleton<DungeonManager>.Instance.GetNormalDungeon().StopFever();

            // As in monster attack, the intro state is entered only after UI and panels are ready,
            // just before the screen is uncovered.
            newDungeon.ChangeState(DungeonState.kIntro, false);

            gameui.CloseScreenEffect(() =>
            {
            });
        });
    }
    
    /// <summary>
    /// Works on a copy of the party id list. Slot 0 and ids with no matching pet are skipped. Each
    /// creature's instanceId is the pet's own party id, marked as not the enemy.
    /// </summary>
    PlayerInfo getPetPlayerInfo(DungeonType type)
    {
        PlayerInfo info = new PlayerInfo();
        info.type = PlayerType.kPet;
        info.level = 1;

        List<ulong> petIds = new List<ulong>(SSU.Instance.playerPartyData.PartyMembers[type].creatureIds);
        info.creatureInfos = new List<CreatureInfo>();
        for (int i = 0; i < petIds.Count; ++i)
        {
            if (i == 0) continue;
            Pet pet = SSU.Instance.userPet.FindPet(petIds[i]);
            if (pet != null)
            {
                CreatureInfo creatureInfo = new CreatureInfo();
                creatureInfo.type = CreatureType.kPetWar;
                creatureInfo.instanceId = petIds[i];
                creatureInfo.id = pet.id;
                creatureInfo.isPetWarEnemy = false;

                info.creatureInfos.Add(creatureInfo);
            }
        }

        return info;
    }

    /// <summary>
    /// One creature per decoded pet, with instanceId set to the loop index (0, 1, 2, ...) and the
    /// owner set to the opponent's userId.
    /// </summary>
    PlayerInfo getOpponentPetPlayerInfo(DSClientData.UserPetWarMatchData matchData, bool isBot)
    {
        PlayerInfo info = new PlayerInfo();
        info.type = PlayerType.kPet;
        info.level = 1;

        info.creatureInfos = new List<CreatureInfo>();
        for (int i = 0; i < matchData.decodedData.petInfos.Count; ++i)
        {
            CreatureInfo creatureInfo = new CreatureInfo();
            creatureInfo.type = CreatureType.kPetWar;
            creatureInfo.instanceId = (ulong)i;
            creatureInfo.onwerId = matchData.userId;
            creatureInfo.id = matchData.decodedData.petInfos[i].dataId;
            creatureInfo.isBot = isBot;
            creatureInfo.isPetWarEnemy = true;
            creatureInfo.grade = matchData.decodedData.petInfos[i].grade;
            creatureInfo.level = matchData.decodedData.petInfos[i].level;
            // The passive id and level lists are assigned by reference from the decoded data, so
            // both sides share the same list objects.
            creatureInfo.passiveIds = matchData.decodedData.petInfos[i].passiveIds;
            creatureInfo.passiveLevels = matchData.decodedData.petInfos[i].passiveLevels;
            info.creatureInfos.Add(creatureInfo);
        }

        return info;
    }
    /// <summary>
    /// Only PetWarCreature entries get passive targets, each pointed at the player that owns it;
    /// other creature types are left alone.
    /// </summary>
    void setPetPassiveTargets(Player player)
    {
        List<Creature> creatures = player.GetCreatureGroup().GetCreatures();
        for (int i = 0; i < creatures.Count; ++i)
        {
            if (creatures[i] is PetWarCreature)
            {
                PetWarCreature petWarCreature = creatures[i] as PetWarCreature;
                petWarCreature.SetPetPassiveTargets(player);
            }
        }
    }

    /// <summary>
    /// Spends one pet ticket and saves the count.
    /// </summary>
    protected void consumePetWarTicket()
    {
        // 티켓 소비
        DSClientData.DungeonTicketInfo ticketInfo = SSU.Instance.GetDungeonTicketInfo(DungeonType.kPet);

        // A new recharge time (now plus the recharge duration) is set only when the count is at or
        // above the cap; below the cap the existing time is kept. Example: cap 5 and current 5
        // sets the timer and leaves 4; current 3 keeps the timer and leaves 2.
        int maxCount = (int)SSU.Instance.GetTicketMaxCount(DungeonType.kPet);
        if (ticketInfo.current >= maxCount)
        {
            ticketInfo.nextChargeTime = TMonoSingleton<ClientTimeManager>.Instance.UtcTime.AddSeconds(SSU.Instance.GetTicketRechargeTime(DungeonType.kPet));
        }

        ticketInfo.current--;
        ClientSaveData.SaveDungeonTicketInfo(DungeonType.kPet, ticketInfo);

        // The detail view is told to redraw its ticket display after the save.
        m_petWarView.UpdateDungeonTicketInfo();
    }

    /// <summary>
    /// Plays the button sound and opens the pet war ticket purchase popup; the purchase itself is
    /// handled by that popup.
    /// </summary>
    public void PurchasePetWarTicketButton()
    {
        TMonoSingleton<SoundManager>.Instance.PlaySFX(DSAudioClipBox.GetAudioClip(AudioClipType.bt_activeSkill), null, 1f, -1f, false, 0f);
        TMonoSingleton<UIManager>.Instance.PopupController.DisplayPurchasePetWarTicketPopup();
    }
    #endregion
    #endregion

    #region Member Variables
    /// <summary>
    /// 재림상단 리스트 오브젝트
    /// </summary>
    [SerializeField]
    private GameObject m_objectCompetitionList;
    /// <summary>
    /// 파티 편성 창
    /// </summary>
    [SerializeField]
    private UIPetParty m_petPartyView;
    /// <summary>
    /// 몬스터 습격 창
    /// </summary>
    [SerializeField]
    private UICompetitionMonsterAttackView m_monsterAttackView;
    /// <summary>
    /// 몬스터 습격 진행도 창
    /// </summary>
    [SerializeField]
    private UIPlayMonsterAttackView m_playView;
    /// <summary>
    /// 몬스터 습격 강제종료 버튼
    /// </summary>
    [SerializeField]
    private GameObject m_objectForceFinishDungeonButton;
    /// <summary>
    /// 몬스터 습격 전장 이탈 버튼
    /// </summary>
    [SerializeField]
    private GameObject m_objectForceOutDungeonButton;
    /// <summary>
    /// 펫던전 강제종료 버튼
    /// </summary>
    [SerializeField]
    private GameObject m_objectForceFinishPetDungeonButton;
    /// <summary>
    /// 펫던전 전장 이탈 버튼
    /// </summary>
    [SerializeField]
    private GameObject m_objectForceOutPetDungeonButton;
    /// <summary>
    /// 펫대전 상세 정보 창
    /// </summary>
    [SerializeField]
    private UICompetitionPetWarView m_petWarView;
    /// <summary>
    /// 펫대전 진행도 창
    /// </summary>
    [SerializeField]
    private UIPlayPetWarView m_petWarPlayView;
    #endregion
}
