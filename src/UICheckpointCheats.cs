/*
 * Builds a vertical list of checkpoint buttons at startup by cloning a template button once for
 * each CheckPoint found in the scene. It stacks the clones downward under the template's parent
 * and chains their up/down key navigation, then destroys the template. DestroyWindow resumes the
 * enemies and hides the window.
 */
using UnityEngine;


public class UICheckpointCheats : MonoBehaviour
{

    public GoToCheckPointButton baseButton;

    protected CheckPoint[] allCheckPoints;
    protected GoToCheckPointButton[] allButons;
    protected float altura;

    private void Awake()
    {
        // Row spacing is the template's vertical scale times its collider's world height, plus a
        // 0.02 gap; for example, scale 1 and height 0.3 give 0.32 between rows.
        altura = baseButton.transform.localScale.y * baseButton.GetComponent<Collider>().bounds.size.y + .02f;
        allCheckPoints = (CheckPoint[])GameObject.FindObjectsOfType(typeof(CheckPoint));
        allButons = new GoToCheckPointButton[allCheckPoints.Length];

        int i = 0;
        Vector3 pos = baseButton.transform.position;

        foreach(CheckPoint cp in allCheckPoints)
        {
            GameObject go = GameObject.Instantiate(baseButton.gameObject);
            allButons[i] = go.GetComponent<GoToCheckPointButton>();
            allButons[i].SetSpawnName(allCheckPoints[i].gameObject.name);
            allButons[i].transform.position = pos;
            allButons[i].transform.parent = baseButton.transform.parent;

            // The first clone gets initial focus, and each later clone is linked both ways with
            // the one above it.
            if(i == 0)
                allButons[i].GetComponent<UIButtonKeys>().startsSelected = true;
            else
            {
                allButons[i-1].GetComponent<UIButtonKeys>().selectOnDown = allButons[i].GetComponent<UIButtonKeys>();
                allButons[i].GetComponent<UIButtonKeys>().selectOnUp = allButons[i-1].GetComponent<UIButtonKeys>();
            }

            pos.y -= altura;
            i++;
        }
        if (i>1)
        {
            i--;
            allButons[i - 1].GetComponent<UIButtonKeys>().selectOnDown = allButons[i].GetComponent<UIButtonKeys>();
            allButons[i].GetComponent<UIButtonKeys>().selectOnUp = allButons[i-1].GetComponent<UIButtonKeys>();
        }

        // The template is removed so that only the clones remain visible.
        GameObject.Destroy(baseButton.gameObject);
    }

    public void DestroyWindow()
    {
        LevelEnemies.GetLevelEnemies().Pause(false);
        gameObject.SetActive(false);
    }
}
