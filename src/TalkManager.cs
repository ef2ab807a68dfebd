/*
 * Builds a dialogue choice menu from a list of answer cutscenes and plays the one picked. Each
 * OnEnable keeps only the cutsceneAnswers whose switch requirements and talk conditions hold. It
 * writes their translated question texts into the first labels, hides the remaining label parents
 * and reselects the last chosen key. Choosing position i plays the i-th kept cutscene through
 * textLauncher, while InText hides the listed objects and cameras until TextFinished shows them
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TalkManager : MonoBehaviour {
    
	public UILabel[] questionLabels;
    public InteractArea textLauncher;
    public string[] questionTextIds;
    public CutscenePlayer[] cutsceneAnswers;
    public GameObject[] apagarDuranteTexto;
    public Camera[] camarasDuranteTexto;
    public UIButtonKeys[] questionKeys;

    /// <summary>
    /// Rebuilt on every OnEnable in cutsceneAnswers order with rejected entries skipped;
    /// SelectQuestion indexes into it.
    /// </summary>
    List<CutscenePlayer> availableCuts;

    PersistentData pData;
    TextManager txtMgr;
    /// <summary>
    /// Position in availableCuts of the last pick; it persists across enables and decides which key
    /// OnEnable selects, and DefaultSelection resets it to 0.
    /// </summary>
    int lastQuestion;

    void Awake () {
        pData = PersistentData.FindPersistenData();
        txtMgr = TextManager.FindTextManager();
        availableCuts = new List<CutscenePlayer>();
    }

    /// <summary>
    /// Each forwards a fixed position in availableCuts, not in cutsceneAnswers, so after filtering
    /// position 1 may be a later answer.
    /// </summary>
    void SelectQuestion0() {
        SelectQuestion(0);
    }
    void SelectQuestion1() {
        SelectQuestion(1);
    }
    void SelectQuestion2() {
        SelectQuestion(2);
    }
    void SelectQuestion3() {
        SelectQuestion(3);
    }
    void SelectQuestion4() {
        SelectQuestion(4);
    }    
    void SelectQuestion5() {
        SelectQuestion(5);
    }
    void SelectQuestion(int i) {
        lastQuestion = i;

        // Registers TextFinished on this object as the cutscene's finish message, which is the
        // path by which the hidden objects and cameras get restored.
        availableCuts[i].msgOnFinish = "TextFinished";
        availableCuts[i].finishMsgTarget = gameObject;

        textLauncher.cutscene = availableCuts[i];
        InText(true);
        textLauncher.ActivateCutscene();
    }

    void DefaultSelection() {
        lastQuestion = 0;
    }
    void TextFinished() {
        InText(false);
    }

	/// <summary>
	/// True hides every object in apagarDuranteTexto and disables every camera in
	/// camarasDuranteTexto; false restores both.
	/// </summary>
	void InText(bool newState) {
        for (int i = 0; i < apagarDuranteTexto.Length; i++) {
	        apagarDuranteTexto[i].SetActive(!newState);
        }
        for (int i = 0; i < camarasDuranteTexto.Length; i++) {
	        camarasDuranteTexto[i].enabled = !newState;
        }
	}
	
	void OnEnable () {
        availableCuts.Clear();
        
        for (int i = 0; i < cutsceneAnswers.Length; i++) {
            CutscenePlayer cut = cutsceneAnswers[i];
            if (cut != null) {
                // An answer without switchRequisitesNTrigger passes this check; one that has it
                // passes only when AllReqsMet returns true.
                if ( (cut.switchRequisitesNTrigger != null && cut.switchRequisitesNTrigger.AllReqsMet()) || cut.switchRequisitesNTrigger == null ) {
                    if (MeetsRequeriments(cut.optionCondition, cut.conditionsNeeded, cut.condNeededValueMustBe)) {
                        availableCuts.Add(cut);
                    }
                }
            }
        }

        for (int i = 0; i < questionLabels.Length; i++) {
            if (i < availableCuts.Count) {
                // Labels follow availableCuts while text ids follow cutsceneAnswers, so FindIndex
                // maps back. Example: answers A, B, C with B rejected give availableCuts A, C, and
                // label 1 shows questionTextIds[2].
                int id = FindIndex(availableCuts[i]);
                questionLabels[i].text = Translate(questionTextIds[id]);
                questionLabels[i].transform.parent.gameObject.SetActive(true);
            }
            else {
                questionLabels[i].transform.parent.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < questionKeys.Length; i++) {
            questionKeys[i].startsSelected = false;
        }
        // lastQuestion must be a valid index into questionKeys.
        questionKeys[lastQuestion].startsSelected = true;
        questionKeys[lastQuestion].SelectNow();
    }

	
	string Translate(string textId) {
        return TextManager.Translate(textId);
	}
    
    int FindIndex(CutscenePlayer cut) {
        for (int i = 0; i < cutsceneAnswers.Length; i++) {
            if (cutsceneAnswers[i] == cut)
                return i;
        }
        return -1;
    }
    
    /// <summary>
    /// Counts the conditions that fully hold and compares that count with conditionsNeeded. Equal
    /// means at least, LesserOrEqual at most, Different not equal, and any other operator exactly
    /// equal. Example: 3 conditions, 2 met and conditionsNeeded 2 pass for Equal and GreaterOrEqual
    /// and fail for Different. Null or empty conditions pass.
    /// </summary>
    bool MeetsRequeriments(TalkCondition[] conditions, int conditionsNeeded, SwitchValue operatorType) {
        if (conditions == null || conditions.Length == 0) {
            return true;
        }
        int metConditions = 0;
        for (int i = 0; i < conditions.Length; i++) {
            if (MeetsRequeriments(conditions[i]))
                metConditions++;
        }
        if (operatorType == SwitchValue.Equal)
            return metConditions >= conditionsNeeded;
        if (operatorType == SwitchValue.LesserOrEqual)
            return metConditions <= conditionsNeeded;
        if (operatorType == SwitchValue.Different)
            return metConditions != conditionsNeeded;
        return metConditions == conditionsNeeded;
    }
    /// <summary>
    /// A condition holds only when every one of its entries does. Entry i reads conditionType,
    /// conditionValue and value at the same index, plus switchCondition or itemId. Item entries
    /// compare the gear amount directly, and switch entries ask the persistent store. Entries with
    /// any other type or operator are skipped and never fail the condition.
    /// </summary>
    bool MeetsRequeriments(TalkCondition condition) {
        for (int i = 0; i < condition.conditionType.Length; i++) {
            switch (condition.conditionType[i]) {
                case ConditionType.Switch:
                    switch (condition.conditionValue[i]) {
                        case SwitchValue.Equal:
                            if (!pData.Switchs.EqualValue(condition.switchCondition[i], condition.value[i])) {
                                return false;
                            }
                            break;
                        case SwitchValue.Different:
                            if (pData.Switchs.EqualValue(condition.switchCondition[i], condition.value[i])) {
                                return false;
                            }
                            break;
                        case SwitchValue.GreaterOrEqual:
                            if (!pData.Switchs.GreaterThan(condition.switchCondition[i], condition.value[i])) {
                                return false;
                            }
                            break;
                        case SwitchValue.LesserOrEqual:
                            if (!pData.Switchs.LesserThan(condition.switchCondition[i], condition.value[i])) {
                                return false;
                            }
                            break;
                    }
                    break;
                case ConditionType.Item:
                    switch (condition.conditionValue[i]) {
                        case SwitchValue.Equal:
                            if (pData.allGear[condition.itemId[i]].amount != condition.value[i]) {
                                return false;
                            }
                            break;
                        case SwitchValue.Different:
                            if (pData.allGear[condition.itemId[i]].amount == condition.value[i]) {
                                return false;
                            }
                            break;
                        case SwitchValue.GreaterOrEqual:
                            if (pData.allGear[condition.itemId[i]].amount < condition.value[i]) {
                                return false;
                            }
                            break;
                        case SwitchValue.LesserOrEqual:
                            if (pData.allGear[condition.itemId[i]].amount > condition.value[i]) {
                                return false;
                            }
                            break;
                    }
                    break;
            }

        }
        return true;
    }
}
