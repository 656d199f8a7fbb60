/*
 * Holds the result panel's references: the score, combo, distance, coin and experience labels with
 * some positions, five starting-character slots, and the PlayMaker FSMs for the score, combo, add
 * and button effects.
 */
using UnityEngine;
using System;
using HutongGames.PlayMaker;

/// <summary>
/// Serializable lets Unity show and save these fields in the Inspector when this class is a field
/// of a component.
/// </summary>
[Serializable]
public class ResultView
{

    public GameObject resultPanelGo;
    public GameObject normalBtnGo;
    public GameObject reverseBtnGo;
    public UILabel totalScoreLabel;
    public Transform totalScorePos;
    //최고 기록
    public UILabel bestScoreLabel;

    //단계 점수
    public UILabel gameScoreLabel;
    //단계 보너스
    public UILabel levelBonusLabel;
    //달린 거리
    public UILabel distanceLabel;

    public UILabel maxComboLabel;

    public UILabel coinCountLabel;
    public Transform coinCountPos;
    public UILabel gameExpLabel;
    public Transform gameExpPos;

    //하단 캐릭터 
    public GameObject[] startCharSpriteGo = new GameObject[5];
    public UISprite[] startCharSprite = new UISprite[5];
    public GameObject[] startCharOutline = new GameObject[5];
    public UILabel[] startCharPropLabel = new UILabel[5];

    public PlayMakerFSM gameScorePlayMaker;
    public PlayMakerFSM gameComboPlayMaker;
    public PlayMakerFSM scoreAddPlayMaker;
    public PlayMakerFSM coinAddPlayMaker;
    public PlayMakerFSM expAddPlayMaker;

    public PlayMakerFSM btnNormalConfirmPlayMaker;
    public PlayMakerFSM btnNormalAgainPlayMaker;
    public PlayMakerFSM btnReversUpPlayMaker;

}
