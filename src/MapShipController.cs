/*
 * Sets up a level's ship button on the map from saved progress: it lights up the earned star
 * icons, greys out and locks the ship when the unlock rules fail, and makes a click report the
 * level to the menu manager. BlinkShip is a coroutine that pulses the parent's scale, and
 * UnlockShip clears the lock look and raises the saved max level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapShipController : MonoBehaviour
{
    public int level;

    Image[] stars;

    MenuManager manager;

    void Start()
    {
        stars = new Image[3];
        int i = 0;
        // Gathers the Image components under the Stars child into three slots, skipping the Stars
        // container's own Image.
        foreach (Image star in transform.FindChild("Stars").GetComponentsInChildren<Image>())
        {
            if(star.transform != this.transform && star.gameObject.name != "Stars")
            {
                stars[i] = star;
                i++;
            }
        }
        int starsRecord = PlayerPrefs.GetInt(level + "_STARS", 0);
        int starsPrevRecord = PlayerPrefs.GetInt(level - 1 + "_STARS", 0);
        // A record of 2 shows the first two star icons and leaves the third as it was.
        for (int j = 0; j < starsRecord; j++)
        {
            stars[j].enabled = true;
        }
        

        int totalStars = PlayerPrefs.GetInt("TOTAL_STARS", 0);
        manager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
        // Because && binds tighter than ||, the ship locks when total stars are below the level's
        // threshold, or when the level-above-1, no-record and max-level tests all hold and the
        // previous level also has no stars.
        if (totalStars < LevelDataManager.instance.levelList[level].starsToUnlock || (level > 1 && starsRecord == 0 && PlayerPrefs.GetInt("MAX_LEVEL", 1) < level) && starsPrevRecord == 0)
        {
            this.gameObject.GetComponent<Animator>().enabled = false;
            this.transform.FindChild("Lock").gameObject.SetActive(true);
            this.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
            this.gameObject.GetComponent<Button>().interactable = false;
        }

        if(LevelDataManager.instance.levelList[level].planet == 4 && totalStars >= 30)
        {
            int totalStarsForward = 0;
            // Sums the star records of levels 1 to 10; the override needs exactly 30, such as
            // three stars on each.
            for (int j = 1; j <= 10; j++)
            {
                totalStarsForward += PlayerPrefs.GetInt(j + "_STARS", 0);
            }
            if(totalStarsForward == 30)
            {
                this.gameObject.GetComponent<Animator>().enabled = true;
                this.transform.FindChild("Lock").gameObject.SetActive(false);
                this.gameObject.GetComponent<Image>().color = Color.white;
                this.gameObject.GetComponent<Button>().interactable = true;
            }
        }

        Button button = this.gameObject.GetComponent<Button>();
        button.onClick.AddListener(() => {manager.ShipSelected(level);});

        // Until the tutorial flag is saved as nonzero, the button stays disabled even for an
        // unlocked ship.
        if(PlayerPrefs.GetInt("TUTORIAL_PLAYER", 0) == 0)
        {
            button.interactable = false;
        }
    }

    public IEnumerator BlinkShip()
    {
        float i = 0.0f;
        bool enlarging = true;
        Vector3  start = Vector3.one;
        Vector3 end = new Vector3(1.1f, 1.1f, 1.1f);
        while (true)
        {
            // At double speed, each grow or shrink phase takes about half a second.
            i += Time.deltaTime * 2;

            if(enlarging)
                this.transform.parent.localScale = Vector3.Lerp(start, end, i);
            else
                this.transform.parent.localScale = Vector3.Lerp(end, start, i);

            if (i >= 1)
            {
                enlarging = !enlarging;
                i = 0;
            }

            yield return 0;
        }
    }

    public void UnlockShip()
    {
        // Saves the level count as the max level.
        PlayerPrefs.SetInt("MAX_LEVEL", LevelDataManager.instance.levelList.Count);

        Transform lockShip = transform.FindChild("Lock");
        if(lockShip != null)
        {
            lockShip.gameObject.SetActive(false);
        }
        gameObject.GetComponent<Image>().color = Color.white;
        this.gameObject.GetComponent<Button>().interactable = true;
        this.gameObject.GetComponent<Animator>().enabled = true;
    }
}
