/*
 * Chooses which route object in curPathPoint is active for the selected level when the scene
 * loads. Awake maps certain level numbers to route indices and activates only that route. Levels
 * not listed leave every route as the scene set it. Free mode always overrides this with route 9
 * and hides that route's finish platform, so the route has no end point. The static instance
 * refers to the most recently awoken copy.
 */
using UnityEngine;

public class SetPathPoint : MonoBehaviour
{
    public GameObject curPoint;
    public GameObject[] curPathPoint;

    public static SetPathPoint instance;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        int curLevel = SaveController.GetSelectedLevel();

        // Levels share indices across groups; for example, level 11 picks 3, and 28, 31, 45 and 49
        // all pick 8.
        if (curLevel == 1 || curLevel == 3 || curLevel == 6)
        {
            int curidx = 0;
            if (curLevel == 1)
            {
                curidx = 0;
            }
            else if (curLevel == 3)
            {
                curidx = 1;
            }
            else if (curLevel == 6)
            {
                curidx = 2;
            }
            SetCurPointPath(curidx);
        }
        else if (curLevel == 8 || curLevel == 11 || curLevel == 13)
        {
            int curidx = 0;
            if (curLevel == 8)
            {
                curidx = 1;
            }
            else if (curLevel == 11)
            {
                curidx = 3;
            }
            else if (curLevel == 13)
            {
                curidx = 4;
            }
            SetCurPointPath(curidx);
        }
        else if (curLevel == 16 || curLevel == 18 || curLevel == 21)
        {
            int curidx = 0;
            if (curLevel == 16)
            {
                curidx = 3;
            }
            else if (curLevel == 18)
            {
                curidx = 5;
            }
            else if (curLevel == 21)
            {
                curidx = 6;
            }
            SetCurPointPath(curidx);
        }
        else if (curLevel == 23 || curLevel == 26 || curLevel == 28 || curLevel == 31)
        {
            int curidx = 0;
            if (curLevel == 23)
            {
                curidx = 5;
            }
            else if (curLevel == 26)
            {
                curidx = 7;
            }
            else if (curLevel == 28 || curLevel == 31)
            {
                curidx = 8;
            }
             
            SetCurPointPath(curidx);
        }
        else if (curLevel == 37 || curLevel == 41 || curLevel == 45 || curLevel == 49)
        {
            int curidx = 0;
            if (curLevel == 37)
            {
                curidx = 5;
            }
            else if (curLevel == 41)
            {
                curidx = 7;
            }
            else if (curLevel == 45)
            {
                curidx = 8;
            }
            else if (curLevel == 49)
            {
                curidx = 8;
            }
            SetCurPointPath(curidx);
        }
        else if (curLevel == 53 || curLevel == 57)
        {
            int curidx = 0;
            if (curLevel == 53)
            {
                curidx = 9;
            }
            else if (curLevel == 57)
            {
                curidx = 9;
            }
            SetCurPointPath(curidx);
        }
        // Runs after the level mapping, so in free mode route 9 replaces whatever was chosen
        // above. This means curPathPoint needs at least ten entries.
        if(SaveController.IsFreeMode())
        {
            SetCurPointPath(9);
            // FindChild searches direct children only, and a route with no FinishPlatform child is
            // left unchanged.
            if (curPathPoint[9].transform.FindChild("FinishPlatform")!=null)
            {
                curPathPoint[9].transform.FindChild("FinishPlatform").gameObject.SetActive(false);
            }
            
        }

    }

    /// <summary>
    /// Hides every route and then shows one, so exactly one ends up active. An out-of-range index
    /// throws after all routes are already hidden.
    /// </summary>
    void SetCurPointPath(int _idx)
    {
        for (int i = 0; i < curPathPoint.Length; i++ )
        {
            curPathPoint[i].SetActive(false);
        }
        
        curPathPoint[_idx].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
