using UnityEngine;

public class IngameUiManager : MonoBehaviour
{
    private GameManager _gameManager;

    public UISprite[] btnSprtie = new UISprite[5];
    public UISprite[] btnOutlineSprite = new UISprite[5];
    public UISprite[] btnSkillNameSprite = new UISprite[5];
    public Color[] charColor = { Color.red, Color.yellow, Color.green, Color.blue, Color.magenta };

    public UILabel[] btnStackLabel = new UILabel[5];
    public TweenScale[] btnScale = new TweenScale[5];
    public int[] btnStackNum;

    public UISprite skillBarIconSprite;
    public UISprite skillBarNameSprite;
    public UILabel skillBarStackLabel;
    public UISprite skillBarOutlineColor;
    public float[] skillBarTime;
    public bool skillBarActive;

    public float durationGogoEnd = 1f;
    public Transform GogoFreezeOn;
    public GameObject wildEndGo;
    public UISprite wildEndSprite;
    public GameObject checkPointGo;
    public UILabel checkPointLabel;

    private int currSkillCharNum;

    public void Init(GameManager gameManager)
    {
        _gameManager = gameManager;
        InitBtnStackNum();
    }

    void Update()
    {
        UseSkillBar();
    }

    #region BOTTOM BTN
    /// <summary>
    /// One stack count per charStartNum entry. When isTutorialMode is set and tutorialStep is 0, every button gets 1 and the table
    /// lookups are skipped.
    /// </summary>
    private void InitBtnStackNum()
    {
        btnStackNum = new int[A.k.asf.charStartNum.Length];

        bool moreSkill = false;
        // mItemEquip[3] above zero adds itemUI.moreSkill to every button outside the tutorial case.
        if(A.k.asf.mItemEquip[3] > 0) moreSkill = true; 

        for (int i = 0; i < btnStackNum.Length; i++)
        {
            if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
            {
                btnStackNum[i] = 1;
            }
            else
            {
                btnStackNum[i] = A.k.asf.skillStack[A.k.asf.charStartNum[i], A.k.asf.charLevel[A.k.asf.charStartNum[i]]];
                btnStackNum[i] += moreSkill ? _gameManager.itemUI.moreSkill : 0;

				Debug.Log("======================== btn " + i + " : " + A.k.asf.charStartNum[i]);
                // Only TOTO and SHUSHU get an extra from costumeStacks, each behind its own charCostume check.
                if(A.k.asf.charStartNum[i] == (int)PUZZLERUN_COLOR.TOTO) {
                    if(A.k.asf.charCostume[(int)PUZZLERUN_COLOR.TOTO] > 0) {
                        btnStackNum[i] += A.k.asf.costumeStacks[A.k.asf.charStartNum[i], A.k.asf.charCostume[A.k.asf.charStartNum[i]]];
                    }
                } else if(A.k.asf.charStartNum[i] == (int)PUZZLERUN_COLOR.SHUSHU) {
					Debug.Log("======================== shushuCostume " + A.k.asf.charCostume[A.k.asf.charStartNum[i]]);
					if(A.k.asf.charCostume[(int)PUZZLERUN_COLOR.SHUSHU] == 1) {
                    	btnStackNum[i] += A.k.asf.costumeStacks[A.k.asf.charStartNum[i], A.k.asf.charCostume[A.k.asf.charStartNum[i]]];
					}
                }
            }
        }
        SetBottomBtn();
    }

    /// <summary>
    /// charBtnIndex maps a character to its button index, and ResetSkillBar and UseSkillBar read it. It must
    /// be filled here before either of them runs.
    /// </summary>
    private void SetBottomBtn()
    {
        for (int i = 0; i < btnSprtie.Length; i++)
        {
            if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
            {
                btnSprtie[i].spriteName = A.k.asf.charName[i] + "0_Btn";
                btnSprtie[i].MakePixelPerfect();
                A.k.asf.charBtnIndex[i] = i;
            }
            else
            {
                btnSprtie[i].spriteName = A.k.asf.charName[A.k.asf.charStartNum[i]] + "0_Btn";
                btnSprtie[i].MakePixelPerfect();
                A.k.asf.charBtnIndex[A.k.asf.charStartNum[i]] = i;
            }

            SetBtnStackLabel(i);
            SetBtnOutlineColor(i);
        }
    }

    private void SetBtnOutlineColor(int btnNum)
    {
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            btnOutlineSprite[btnNum].color = charColor[A.k.asf.charColorGroup[btnNum]];
            btnSkillNameSprite[btnNum].spriteName = "Sk_" + A.k.asf.charName[btnNum] + "0";
            btnSkillNameSprite[btnNum].MakePixelPerfect();
        }
        else
        {
            btnOutlineSprite[btnNum].color = charColor[A.k.asf.charColorGroup[A.k.asf.charStartNum[btnNum]]];
            btnSkillNameSprite[btnNum].spriteName = "Sk_" + A.k.asf.charName[A.k.asf.charStartNum[btnNum]] + "0";
            btnSkillNameSprite[btnNum].MakePixelPerfect();
        }
    }

    public void SetBtnStackLabel(int btnNum)
    {
        btnStackLabel[btnNum].text = btnStackNum[btnNum].ToString();
    }

	#endregion

    #region SKILL BAR
    public void InitSkillBar()
    {
        // Buttons with no stacks keep a bar time of 0.
        skillBarTime = new float[btnStackNum.Length];
        for (int i = 0; i < skillBarTime.Length; i++)
        {
            if (btnStackNum[i] > 0)
            {
                skillBarTime[i] = A.k.asf.skillBarSeconds[A.k.asf.charStartNum[i], A.k.asf.charLevel[A.k.asf.charStartNum[i]]];
            }
        }
    }

    public void ResetSkillBar(int charNum)
    {   //스킬 사용이나 레벨업으로 인한 스킬 변화 발생시 
        CalcuBtnStack(A.k.asf.charBtnIndex[charNum]);
    }

    public void ChangeSkillBar(int charNum)
    {   //변신 스킬 버튼 사용시 
        currSkillCharNum = charNum;
        skillBarActive = false;
    }

    /// <summary>
    /// Runs every frame from Update while skillBarActive is set, counting down the bar of the
    /// current character's button.
    /// </summary>
    private void UseSkillBar()
    {   //스킬바 사용
        if (!skillBarActive) return;

        var tempNum = A.k.asf.charBtnIndex[currSkillCharNum];

        skillBarTime[tempNum] -= Time.deltaTime;

        // Each time the bar runs out a stack is taken and the bar is refilled, as InitSkillBar fills it.
        if (skillBarTime[tempNum] <= 0)
        {
            CalcuBtnStack(tempNum);
            skillBarTime[tempNum] = A.k.asf.skillBarSeconds[A.k.asf.charStartNum[tempNum], A.k.asf.charLevel[A.k.asf.charStartNum[tempNum]]];
        }
    }

    /// <summary>
    /// Takes one use and clamps at zero, so the count never goes negative.
    /// </summary>
    public void CalcuBtnStack(int btnNum)
    {
        btnStackNum[btnNum]--;

        if (btnStackNum[btnNum] <= 0)
        {
            btnStackNum[btnNum] = 0;
        }

        SetBtnStackLabel(btnNum);

    }
    #endregion

    #region RUN
    /// <summary>
    /// Empties the fever gauge of a phase (and the phases above it were emptied before).
    /// </summary>
    public void ReduceFeverGauge(int phase)
    {
        _gameManager.feverBar[phase].value = 0f;
        _gameManager.feverbarFSM[phase].Fsm.Event("RESET FEVER");
    }

    /// <summary>
    /// The end of a wild gogo: shows the character the row goes back to.
    /// </summary>
    public void ReplaceWildEndLabel(PUZZLERUN_COLOR charNum)
    {
        wildEndSprite.spriteName = A.k.asf.charName[(int)charNum] + "0_Btn";
        wildEndGo.SetActive(true);
    }

    /// <summary>
    /// The run goes on (after a continue): the buttons show their uses again.
    /// </summary>
    public void InGameStart()
    {
        wildEndGo.SetActive(false);
        for (int i = 0; i < btnStackNum.Length; i++)
            SetBtnStackLabel(i);
        _gameManager.scoreFlashGo.PushLocal("!G");
    }

    /// <summary>
    /// A checkpoint is passed.
    /// </summary>
    public void CheckPointAlarm()
    {
        checkPointLabel.text = "CHECK POINT";
        checkPointGo.SetActive(true);
    }
    #endregion

    #region ONCLICK

    /// <summary>
    /// Outside the tutorial case the button sends the character in charStartNum at its slot, not the slot index.
    /// </summary>
    public void ClickButton0()
    {   //스킬 버튼 클릭시
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            _gameManager.ClickButton(0);
        }
        else
        {
            _gameManager.ClickButton(A.k.asf.charStartNum[0]);
        }
        
    }
    public void ClickButton1()
    {   //스킬 버튼 클릭시
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            _gameManager.ClickButton(1);
        }
        else
        {
            _gameManager.ClickButton(A.k.asf.charStartNum[1]);
        }

    }
    public void ClickButton2()
    {   //스킬 버튼 클릭시
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            _gameManager.ClickButton(2);
        }
        else
        {
            _gameManager.ClickButton(A.k.asf.charStartNum[2]);
        }

    }
    public void ClickButton3()
    {   //스킬 버튼 클릭시
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            _gameManager.ClickButton(3);
        }
        else
        {
            _gameManager.ClickButton(A.k.asf.charStartNum[3]);
        }

    }
    public void ClickButton4()
    {   //스킬 버튼 클릭시
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            _gameManager.ClickButton(4);
        }
        else
        {
            _gameManager.ClickButton(A.k.asf.charStartNum[4]);
        }

    }
    public void ClickSkillBarBtn()
    {   //스킬바 버튼 클릭시
        if (A.k.asf.isTutorialMode && A.k.asf.tutorialStep == 0)
        {
            _gameManager.ClickButton(0);
        }
        else
        {
            // The skill bar sends the previous texture number as the character.
            _gameManager.ClickButton((int)_gameManager.preTextureNum);
        }
    }
    
    private void ClickGogoBtn()
    {

		_gameManager.ClickBtnGogoFever();
    }

	private void ClickShieldBtn()
	{
		_gameManager.ClickBtnShield();
	}

    #endregion
}
