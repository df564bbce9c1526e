/*
 * Runs one level of a memory game in which aliens voice a sequence that the player must repeat by
 * clicking them in order. The level is read from LevelDataManager at the index stored under
 * CURRENT_LEVEL. Control passes from Awake (level data, weapon stages, alien setup) to Start (fade
 * in, then StartGame builds tries, the first order and the help count). PlayPressed then leads to
 * StartLevel, StartStage and PlayStage. After playback, clicks arrive in CheckStage and go on to
 * PlayCorrectSequence, PlayCompletedStage and SetNextStage, or to PlayWrongSequence. The
 * coroutines share lockInput, playing, currentAlien, currentStage and currentOrder, and
 * PlayCompletedLevel scores the level, stores stars and unlocks the next level.
 */
#define PROD

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class LevelManager : MonoBehaviour
{
    public Transform lifeParent;
    public GameObject lifePrefab;

    /// <summary>
    /// Slot arrays, chosen by SetupAliens from the level's totalAliens value; each element is a
    /// slot that receives one instantiated alien as its child.
    /// </summary>
    public GameObject[] alienList2;
    public GameObject[] alienList3;
    public GameObject[] alienList4;
    /// <summary>
    /// Prefabs used in slot order on tutorial levels, so this needs at least as many entries as the
    /// chosen slot array.
    /// </summary>
    public GameObject[] alienTutorialList;
    /// <summary>
    /// One entry per stage, sized in StartGame, written in PlayCompletedStage and read by
    /// GetStageScore.
    /// </summary>
    private int[] timeCompletedList;
    private int[] triesLostList;
    /// <summary>
    /// Holds the "LifeFront" child of each life icon; PlayWrongSequence hides and removes the last
    /// one on every miss.
    /// </summary>
    public List<GameObject> lifeList = new List<GameObject>();
    /// <summary>
    /// The expected sequence of the current stage; currentAlien indexes the next alien the player
    /// must click.
    /// </summary>
    private List<AlienController> currentOrder = new List<AlienController>();
    /// <summary>
    /// A copy of the previous stage's order, which non-random levels extend by one alien.
    /// </summary>
    private List<AlienController> lastOrder = new List<AlienController>();
    private UIManager uiManager;
    public TimeController timeControl;
    /// <summary>
    /// Goes back to 0 after a miss and at each new stage, so a miss always restarts input from the
    /// first alien.
    /// </summary>
    private int currentAlien = 0;
    /// <summary>
    /// Both counters advance together in SetNextStage, but only completedStages is reset when the
    /// level ends.
    /// </summary>
    private int completedStages = 0;
    private int currentStage = 0;
    public bool isTutorial;
    public bool isMidBoss;
    public bool isBoss;
    /// <summary>
    /// Overwritten by SetMaxTries at the start of every stage, so the inspector value only holds
    /// until then.
    /// </summary>
    public int totalTries = 2;
    private int currentTries = 2;

    /// <summary>
    /// True while a sequence plays, after the last expected click and during the wrong-answer
    /// sequence; Help ignores presses while it is set.
    /// </summary>
    public bool LockInput
    {
        get{ return lockInput; }
    }

    public float timeBetweenAliens = 0.5f;
    private float timeBetweenStages = 1.5f;

    private bool lockInput = true;
    /// <summary>
    /// A stage scores this value minus perSecondScoreReduction for every clock second, scaled by
    /// the tries factor in GetStageScore.
    /// </summary>
    public int maxScoreSequence = 5000;
    public int perSecondScoreReduction = 79;
    public float helpCooldownTime = 8f;
    /// <summary>
    /// Star thresholds, given as fractions of maxScoreSequence times totalStages.
    /// </summary>
    private float starPercent2 = 0.42f;
    private float starPercent3 = 0.85f;

    /// <summary>
    /// GetRandomAlien uses these two fields to stop one alien from being picked more than twice in
    /// a row.
    /// </summary>
    private GameObject lastAlienSpeaking;
    private int sameAlienCounter;
    public ScreenController screenController;
    private AudioSource buttonPress;
    private Transform audioParent;

    private ZuperLevel currentLevel;
    public GameObject[] alienList;
    private int currentScore;
    /// <summary>
    /// -1 turns off the idle timer in Update; otherwise this holds the time of the last click or of
    /// the end of playback.
    /// </summary>
    private float lastAlienClick = -1f;
    public float timeToBlinkHelp = 4f;
    private TutorialManager tutorialManager;
    /// <summary>
    /// Set while Help replays the sequence, so PlayStage makes each alien glow as it speaks.
    /// </summary>
    private bool helping = false;
    /// <summary>
    /// isPaused makes PlayStage wait between voices; lockedBeforePause keeps the lock state for
    /// ResumeButtonPressed.
    /// </summary>
    private bool isPaused;
    private bool lockedBeforePause;
    public Transform weaponIntroParent;
    /// <summary>
    /// Stage indices, from 1 to totalStages-1, on which weapon effects are shown; CheckWeaponStages
    /// fills it.
    /// </summary>
    private List<int> weaponPositions = new List<int>();
    private bool introShown;
    public Material greyMaterial;
    /// <summary>
    /// Starts at -1, so a hint for position 0 counts as following the previous hint in
    /// GlowNextAlien.
    /// </summary>
    private int lastHelpUsed = -1;
    public Image planet;
    public Image shadow;
    public Transform aliensExit;

    /// <summary>
    /// playing is true while PlayStage runs; started is true once the level or tutorial has begun,
    /// and only then do pause and resume toggle the clock.
    /// </summary>
    private bool playing;
    private bool started;

    /// <summary>
    /// Number of idle hints allowed (GlowNextAlien); refilled by SetMaxHelp, by a miss and by a
    /// non-consecutive hint.
    /// </summary>
    private int maxHelpNumber;
    private int currentHelpNumber;
    private bool soundVariation;

    private void Awake()
    {
        // The stored level number is used directly as the index into levelList, with 1 when
        // nothing is stored.
        currentLevel = LevelDataManager.instance.levelList[PlayerPrefs.GetInt("CURRENT_LEVEL", 1)];
        isTutorial = currentLevel.isTutorial;
        isMidBoss = currentLevel.isMidBoss;
        isBoss = currentLevel.isBoss;
        tutorialManager = gameObject.GetComponent<TutorialManager>();
        // The added term is 0.2 per level minus 3, so level 20 gives 8+1 = 9 seconds, while level
        // 10 gives -1 and Mathf.Max keeps 8; the value never drops.
        helpCooldownTime = Mathf.Max(helpCooldownTime, helpCooldownTime + (0.2f * currentLevel.name - 3));
        // Weapon stages are only picked when the first special weapon is not a sound variation;
        // sound-variation levels apply their voice effect to all aliens below instead.
        if(currentLevel.specialWeaponList != null &&  !currentLevel.specialWeaponList[0].soundVariation)
        {
            CheckWeaponStages();
        }
        // Boss levels keep the planet image set in the scene.
        if(!isBoss && !string.IsNullOrEmpty(currentLevel.planetPath))
        {
            Texture2D texture = Resources.Load<Texture2D>(currentLevel.planetPath);
            // The sprite covers the whole texture with its pivot at the centre.
            planet.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one/2f);
            shadow.color = currentLevel.shadowColor;
        }

        // 0.1 f added from level 5



        helpCooldownTime = Mathf.Max(helpCooldownTime, helpCooldownTime + 0.1f * (currentLevel.name - 4));

        uiManager = gameObject.GetComponent<UIManager>();
        uiManager.currentLevel = PlayerPrefs.GetInt("CURRENT_LEVEL");
        uiManager.SetProgressText(currentStage, currentLevel.totalStages);
        audioParent = GameObject.Find("Audio").transform;
        buttonPress = GameObject.Find("Audio/ButtonPressed").GetComponent<AudioSource>();
        // When several V1–V4 weapons are listed, the last one in the list decides the variation.
        SpecialWeaponsType voiceVarietyType = SpecialWeaponsType.Normal;
        if(currentLevel.specialWeaponList != null)
        {
            foreach(ZuperLevel.SpecialWeapon weapon in currentLevel.specialWeaponList)
            {
                if(weapon.type == SpecialWeaponsType.V1 || weapon.type == SpecialWeaponsType.V2 || weapon.type == SpecialWeaponsType.V3 || weapon.type == SpecialWeaponsType.V4)
                {
                    soundVariation = true;
                    voiceVarietyType = weapon.type;
                }
            }
        }
        
        // Must run before the loop below, which reads the AlienController of each instantiated
        // alien.
        SetupAliens();
        if(soundVariation)
        {
            foreach(GameObject a in alienList)
            {
                var alien = a.GetComponentInChildren<AlienController>();
                if(voiceVarietyType == SpecialWeaponsType.V1)
                {
                    alien.SetVoiceVariation1(true);
                }
                else if(voiceVarietyType == SpecialWeaponsType.V2)
                {
                    alien.SetVoiceVariation2(true);
                }
                else if (voiceVarietyType == SpecialWeaponsType.V3)
                {
                    alien.SetVoiceVariation3(true);
                }
                else if (voiceVarietyType == SpecialWeaponsType.V4)
                {
                    alien.SetVoiceVariation4(true);
                }
            }
        }
    }

    /// <summary>
    /// Picks which stages show the weapon effect, never stage 0, without repeats.
    /// </summary>
    private void CheckWeaponStages()
    {
        // With 6 stages and percent 0.4, this gives RoundToInt(5 × 0.4) = 2 weapon stages.
        int maxWeapons = Mathf.RoundToInt((currentLevel.totalStages - 1) * currentLevel.specialWeaponList[0].percent);
        List<int> possibleIndexList = new List<int>();
        for(int i = 1; i < currentLevel.totalStages; i++)
        {
            possibleIndexList.Add(i);
        }

        while(maxWeapons > 0)
        {
            maxWeapons--;
            // The normal sample centres picks on the middle of the remaining list; the clamp
            // handles tail values past either end.
            int randomIndex = Mathf.RoundToInt(NormalizedRandom(0, possibleIndexList.Count - 1));
            randomIndex = Mathf.Clamp(randomIndex, 0, possibleIndexList.Count - 1);
            weaponPositions.Add(possibleIndexList[randomIndex]);
            // Removing the chosen index keeps every picked stage distinct.
            possibleIndexList.RemoveAt(randomIndex);
        }
    }

    /// <summary>
    /// Sets three standard deviations equal to half the range, so (0, 4) gives mean 2 and deviation
    /// about 0.67; values outside the range are still possible.
    /// </summary>
    public float NormalizedRandom(float minValue, float maxValue)
    {
        float mean = (minValue + maxValue) / 2;
        float stdDev = (maxValue - mean) / 3;
        return NextRandom(mean, stdDev);
    }

    /// <summary>
    /// Marsaglia polar method: draws points in the square until one falls inside the unit circle,
    /// then turns it into a normally distributed value scaled by sigma around mean.
    /// </summary>
    public float NextRandom(float mean, float sigma)
    {
        float v1, v2, s;
        do
        {
            v1 = 2.0f * UnityEngine.Random.value - 1.0f;
            v2 = 2.0f * UnityEngine.Random.value - 1.0f;
            s = v1 * v1 + v2 * v2;
        } while (s >= 1.0f);

        float norm = Mathf.Sqrt(-2.0f * Mathf.Log(s) / s);
        return (v1 * norm) * sigma + mean;
    }

    /// <summary>
    /// Unity runs Start as a coroutine here, so StartGame waits until the fade from black finishes.
    /// </summary>
    private IEnumerator Start()
    {
        screenController.SetAlpha(1);
        yield return StartCoroutine(screenController.FadeBlack(0));
        StartGame();
    }

    // Play Button was pressed
    public void PlayPressed()
    {
        PlaySound(buttonPress);
        uiManager.SetPlayInactive();

        // Tutorial levels skip the countdown and hand the sequence to TutorialManager.
        if(!currentLevel.isTutorial)
        {
            StartCoroutine(StartLevel());
        } 
        else 
        {
            ShowTutorial();
        }        
    }

    private void PlaySound(AudioSource soundSource)
    {
        soundSource.Play();
    }

    private IEnumerator StartLevel()
    {
        yield return StartCoroutine(uiManager.ShowCountdown());
        // Sound-variation levels play the weapon intro and the hypno effect once, before the first
        // stage.
        if(soundVariation)
        {
            yield return StartCoroutine(ShowIntro());
            HypnoAliens();
        }
        // Read by SendAnalyticsWinData to work out the time spent on the level.
        levelStartedTime = Time.time;
        started = true;
        StartCoroutine(StartStage());
    }

    private void HypnoAliens()
    {
        foreach(GameObject a in alienList)
        {
            a.GetComponentInChildren<AlienController>().SetHypnoEffect();
        }
    }

    private IEnumerator ShowIntro()
    {
        // Boss levels have no intro animation and wait only one frame.
        if(isBoss)
        {
            yield return 0;
        }
        else
        {
            weaponIntroParent.FindChild("Intro1").GetComponent<Animator>().SetTrigger("Intro1");
            yield return new WaitForSeconds(2f);
        }
    }

    private void ShowTutorial()
    {
        started = true;
        timeControl.StartTutorial();
        // Only the order is taken here; the tutorial manager is expected to drive the stage from
        // this point.
        currentOrder = tutorialManager.StartTutorial(currentLevel.name);
    }

    /// <summary>
    /// SetMaxTries and the first order must exist before SetMaxHelp, which sizes hints from
    /// currentOrder.Count; on tutorial levels the order is still empty, so the count is
    /// RoundToInt(0) = 0 and becomes 1.
    /// </summary>
    private void StartGame()
    {
        timeCompletedList = new int[currentLevel.totalStages];
        triesLostList = new int[currentLevel.totalStages];
        SetMaxTries();
        if(!isTutorial)
        {
            SetRandomStage();
        } 
        SetMaxHelp();
        uiManager.SetPlayActive();
    }

    public void SetTutorialStage(List<AlienController> order)
    {
        currentOrder = order;
    }

    /// <summary>
    /// Runs for each new stage and for a retry: refills lives, plays the sequence, then starts the
    /// clock, so stage time counts only from the end of playback.
    /// </summary>
    private IEnumerator StartStage()
    {
        uiManager.ResetProgressFillers();
        uiManager.SetProgressSeparators(currentLevel.soundsPerStage[currentStage]);
        SetMaxTries();
        // Turns the idle timer off while the sequence plays; it is restarted once playback ends.
        lastAlienClick = -1f;
        if(isTutorial)
        {
            tutorialManager.LockAliens(true);
        }
        yield return StartCoroutine(PlayStage());
        if(isTutorial)
        {
            tutorialManager.LockAliens(false);
        }
        lastAlienClick = Time.time;
        timeControl.StartClock();

    }

    public void StartClock()
    {
        timeControl.StartClock();
    }

    public void StopClock()
    {
        timeControl.StopClock();
    }

    /// <summary>
    /// Tries are half the stage's sound count with a minimum of 2: 7 sounds give 3 tries, 3 sounds
    /// give 1 and so become 2.
    /// </summary>
    private void SetMaxTries()
    {
        if(currentLevel.soundsPerStage[currentStage] / 2 < 2)
        {
            totalTries = 2;
        } 
        else 
        {
            totalTries = currentLevel.soundsPerStage[currentStage] / 2;
        }
        currentTries = totalTries;
        lifeList.Clear();
        // Old life icons are destroyed before new ones are made; Destroy removes them only at the
        // end of the frame.
        foreach(Transform child in lifeParent.transform)
        {
            if(child != lifeParent.transform)
            {
                Destroy(child.gameObject);
            }
        }
        for(int i = 0; i < totalTries; i++)
        {
            var life = Instantiate(lifePrefab);
            life.transform.SetParent(lifeParent, false);
            lifeList.Add(life.transform.FindChild("LifeFront").gameObject);
            
        }
    }

    public void QuitButtonPressed()
    {
        PlaySound(buttonPress);
        StartCoroutine(LoadShipSelect());
    }

    private IEnumerator LoadShipSelect()
    {
        yield return StartCoroutine(screenController.FadeBlack(1));
        // Waits for the fade to black before loading the MainMenu scene asynchronously.
        yield return Application.LoadLevelAsync("MainMenu");
    }

    public void Help()
    {
        // Help only works after playback has unlocked input.
        if(lockInput)
        {
            return;
        }
        SendAnalyticsHelpData();
        uiManager.helpButton.GetComponent<Button>().interactable = false;
        // Stops the idle timer and blinking while the replay runs.
        lastAlienClick = -1;
        uiManager.blinkHelp = false;
        helping = true;
        tutorialManager.fingerPressed = true;


        // A second Help within the same stage sets helpWithoutWeapons, so that replay skips the
        // weapon effects; PlayCompletedStage clears both flags.
        if(helpUsed)
        {
            helpWithoutWeapons = true;
        }
        helpUsed = true;

        StopCoroutine(PlayStage());
        StartCoroutine(StartHelpCounter());
    }

    /// <summary>
    /// Builds a dictionary with the level number, the stage count and the weapon type, or -1 when
    /// the current stage is not a weapon stage.
    /// </summary>
    private void SendAnalyticsHelpData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("LevelNumber", currentLevel.name);
        data.Add("LevelTotalStages", currentLevel.totalStages);

        if(weaponPositions.Count > 0 && weaponPositions.Contains(currentStage))
        {
            data.Add("LevelWeapon", (int)currentLevel.specialWeaponList[0].type);
        } 
        else 
        {
            data.Add("LevelWeapon", -1);
        }
    }

    /// <summary>
    /// Replays the sequence with glowing aliens, clears helping, then waits out the cooldown shown
    /// by UIManager.
    /// </summary>
    private IEnumerator StartHelpCounter()
    {
        uiManager.HideHelp();
        yield return StartCoroutine(PlayStage());
        helping = false;

        yield return StartCoroutine(uiManager.StartHelpCounter(helpCooldownTime));
    }

    private void SetupAliens()
    {
        List<UnityEngine.Object> list = new List<UnityEngine.Object>();
        // Every prefab in this resources folder can be picked for a slot on non-tutorial levels.
        list.AddRange(Resources.LoadAll("Prefabs/Prototype/Aliens"));

        switch(currentLevel.totalAliens)
        {
            case 2:
                alienList = alienList2;
                break;
            case 3:
                alienList = alienList3;
                break;
            // Any alien count other than 2 or 3 uses the four-slot array.
            default:
                alienList = alienList4;
                break;
        }
        int tutorialCounter = 0;
        foreach(GameObject item in alienList)
        {
            GameObject newAlien;
            if(isTutorial)
            {
                newAlien = alienTutorialList[tutorialCounter];
                tutorialCounter++;
            } 
            else 
            {
                newAlien = (list[UnityEngine.Random.Range(0, list.Count)] as GameObject);
                // Removing the pick keeps aliens distinct across slots.
                list.Remove(newAlien);
            }
            newAlien = Instantiate(newAlien);
            // ExitAliens and ShowCongratsAliens find each alien under its slot by this name.
            newAlien.name = "Alien";
            newAlien.transform.SetParent(item.transform, false);
            newAlien.transform.localPosition = Vector3.zero;
            AlienController alien = newAlien.GetComponent<AlienController>();
            alien.SetLevelController(this);
        }
    }

    /// <summary>
    /// Random levels and the first stage get soundsPerStage[currentStage] random aliens; other
    /// levels repeat the previous order and add one, so A,B,C becomes A,B,C,X and the per-stage
    /// count is not read.
    /// </summary>
    private void SetRandomStage()
    {
        currentOrder.Clear();
        if(currentLevel.isRandom || lastOrder.Count == 0)
        {
            while(currentOrder.Count != currentLevel.soundsPerStage[currentStage])
            {
                currentOrder.Add(GetRandomAlien().GetComponentInChildren<AlienController>());
            }
        } 
        else
        {
            for(int i = 0; i < lastOrder.Count; i++)
            {
                currentOrder.Add(lastOrder[i]);
            }

            currentOrder.Add(GetRandomAlien().GetComponentInChildren<AlienController>());
        }
        // lastOrder is a separate list holding the same references, so clearing currentOrder for
        // the next stage leaves it intact.
        lastOrder.Clear();
        lastOrder.AddRange(currentOrder);
        
    }

    /// <summary>
    /// With B as the last speaker, picking A sets the counter to 0; A again raises it to 1; a third
    /// A is removed from the candidates and a different alien is drawn.
    /// </summary>
    private GameObject GetRandomAlien()
    {
        List<GameObject> list = new List<GameObject>();
        list.AddRange(alienList);

        GameObject rndAlien = list[UnityEngine.Random.Range(0, list.Count)];
        if(rndAlien == lastAlienSpeaking)
        {
            if(sameAlienCounter >= 1)
            {
                list.Remove(rndAlien);
                rndAlien = list[UnityEngine.Random.Range(0, list.Count)];
                lastAlienSpeaking = rndAlien;
                sameAlienCounter = 0;
            } 
            else 
            {
                sameAlienCounter++;
            }
        } 
        else
        {
            lastAlienSpeaking = rndAlien;
            sameAlienCounter = 0;
        }
        return rndAlien;
    }

    // Checks if the stage is correct if the player clicked an alien
    public void CheckStage(AlienController alienController)
    {
        // Any click restarts the idle timer and stops the help blink.
        lastAlienClick = Time.time;
        uiManager.blinkHelp = false;
        if(isTutorial)
        {
            tutorialManager.fingerPressed = true;
        }
        // Input is locked on the last expected click before the answer is checked, so no clicks
        // land while the stage completes.
        if(currentAlien >= currentOrder.Count-1)
        {
            lockInput = true;
        }

        if(currentOrder[currentAlien].Equals(alienController))
        {
            if(isTutorial)
            {
                tutorialManager.RightPressed();
            }
            
            StartCoroutine(PlayCorrectSequence());
        } 
        else 
        {
            // A miss refills the hint count, but only while some hints remain.
            if(currentHelpNumber > 0)
            {
                currentHelpNumber = maxHelpNumber;
            }

            tutorialManager.WrongPressed();
            SendAnalyticsLoseData(alienController);
            StartCoroutine(PlayWrongSequence());
            lockInput = true;
        }
    }

    /// <summary>
    /// Records the previous, expected and clicked alien types; remaining tries is currentTries-1
    /// because PlayWrongSequence only decrements afterwards.
    /// </summary>
    private void SendAnalyticsLoseData(AlienController alien)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("LevelNumber", currentLevel.name);
        data.Add("LevelTotalStages", currentLevel.totalStages);

        if(weaponPositions.Count > 0 && weaponPositions.Contains(currentStage))
        {
            data.Add("LevelWeapon", (int)currentLevel.specialWeaponList[0].type);
        } 
        else 
        {
            data.Add("LevelWeapon", -1);
        }

        if(currentAlien > 0)
        {
            data.Add("PreviousSound", (int)currentOrder[currentAlien-1].alienType);
        }
        else
        {
            data.Add("PreviousSound", -1);
        }

        data.Add("CorrectSound", (int)currentOrder[currentAlien].alienType);
        data.Add("SelectedSound", (int)alien.alienType);
        data.Add("RemainingTries", currentTries - 1);
    }

    public IEnumerator PlayCorrectSequence()
    {
        // The fill is worked out before the index moves on: the 2nd of 5 correct clicks has
        // currentAlien 1 and gives 2/5 = 0.4.
        float fillPercent = (float)(currentAlien + 1)/currentOrder.Count;
        currentAlien++;
        Debug.Log("CORRECT");
        if(!uiManager.fillingProgressBar)
        {
            progressStart = uiManager.progressFiller.fillAmount;
            progressEnd = fillPercent;
            progressRoutine = StartCoroutine(uiManager.FillProgressBar(progressStart, progressEnd));
        }
        else
        {
            
            // If a fill is running, its flag is cleared and it is awaited, so the next fill starts
            // from wherever the bar stopped.
            uiManager.fillingProgressBar = false;
            yield return progressRoutine;
            progressStart = uiManager.progressFiller.fillAmount;
            progressEnd = fillPercent;
            progressRoutine = StartCoroutine(uiManager.FillProgressBar(progressStart, progressEnd));
        }

        if(isBoss)
        {
            yield return StartCoroutine(BossDamagedEffect());
        }

        // The stage is complete once the index passes the last alien in the order.
        if(currentAlien >= currentOrder.Count) 
        {
            PlayCompletedStage();
        }
    }

    private IEnumerator BossDamagedEffect()
    {
        yield return 0;
    }
    
    private Coroutine progressRoutine;
    private float progressStart;
    private float progressEnd;


    bool helpWithoutWeapons = false;
    bool helpUsed;
    /// <summary>
    /// Waits for any running fill, shows the red bar and the fail sound, then uses up one life; the
    /// player restarts input from the first alien without a replay.
    /// </summary>
    private IEnumerator PlayWrongSequence()
    {

        if(uiManager.fillingProgressBar)
        {
            yield return progressRoutine;
        }


        yield return StartCoroutine(uiManager.FillRedBar());
        yield return new WaitForSeconds(timeBetweenAliens);
        audioParent.FindChild("Fail").GetComponent<AudioSource>().Play();
        uiManager.ResetProgressFillers();
        Debug.Log("WRONG");

        if(isBoss)
        {
            yield return StartCoroutine(ShipDamaged());
        }

        currentAlien = 0;
        currentTries--;
        lifeList[lifeList.Count - 1].SetActive(false);
        lifeList.RemoveAt(lifeList.Count - 1);
        // With no tries left, input and the idle timer stay off until RetryPressed, and retrying
        // is cleared.
        if(currentTries <= 0)
        {
            lockInput = true;
            lastAlienClick = -1;

            if(!isBoss)
            {
                StartCoroutine(uiManager.BlinkRetry());
            }
            timeControl.StopClock();
            uiManager.ShowFailScreen();
            retrying = false;
        } 
        else 
        {
            lockInput = false;
        }
    }

    private IEnumerator ShipDamaged()
    {
        yield return 0;
    }

    /// <summary>
    /// Set by RetryPressed so PlayStage shows the slider even on the first stage; cleared when the
    /// last try is lost.
    /// </summary>
    private bool retrying;

    private void PlayCompletedStage()
    {
        // Clearing these lets the next stage show the weapon intro and effects again.
        helpWithoutWeapons = false;
        helpUsed = false;
        timeControl.StopClock();
        // The stage time and lost tries are saved before the index moves on and the tries are
        // reset; GetStageScore reads them by stage index.
        timeCompletedList[currentStage] = timeControl.GetTime();
        triesLostList[currentStage] = totalTries - currentTries;
        uiManager.SetProgressText(currentStage+1, currentLevel.totalStages);
        Debug.Log("WELL DONE");
        StartCoroutine(SetNextStage());
    }

    /// <summary>
    /// When the level is done, currentStage equals totalStages, which is why PlayCompletedLevel
    /// scores stage currentStage-1.
    /// </summary>
    private IEnumerator SetNextStage()
    {
        currentAlien = 0;
        currentTries = totalTries;
        completedStages++;
        currentStage++;

        if(completedStages >= currentLevel.totalStages)
        {
            completedStages = 0;
            StartCoroutine(PlayCompletedLevel());
        } 
        else 
        {
            yield return new WaitForSeconds(1f);
            // Adds the score of the stage just finished after a one-second pause; the final stage
            // is added in PlayCompletedLevel instead.
            currentScore += GetStageScore(currentStage-1);
            audioParent.FindChild("Score").GetComponent<AudioSource>().Play();
            if(isTutorial)
            {
                GetTutorialStage();
            } 
            else 
            {
                SetRandomStage();
            }
            // Runs after the new order is built, because SetMaxHelp reads its length.
            timeControl.ResetClock();
            SetMaxHelp();
            StartCoroutine(StartStage());
        }
        
    }

    /// <summary>
    /// Hints are a quarter of the order length, rounded, with a minimum of 1: 7 aliens give 2, 3
    /// give 1, and 1 gives 0, which becomes 1.
    /// </summary>
    private void SetMaxHelp()
    {
        maxHelpNumber = Mathf.RoundToInt(currentOrder.Count * 0.25f);
        if(maxHelpNumber == 0)
        {
            maxHelpNumber = 1;
        }
        currentHelpNumber = maxHelpNumber;
    }

    private void GetTutorialStage()
    {
        currentOrder = tutorialManager.GetSecondOrder();
    }

    private IEnumerator PlayCompletedLevel()
    {
        
        Debug.Log("COMPLETED");
        // The next level becomes current at once, and MAX_LEVEL is raised only if it was lower.
        PlayerPrefs.SetInt("CURRENT_LEVEL", (currentLevel.name+1));
        if(PlayerPrefs.GetInt("MAX_LEVEL", currentLevel.name) < currentLevel.name+1)
        {
            PlayerPrefs.SetInt("MAX_LEVEL", (currentLevel.name+1));
        }
        timeControl.StopClock();

        SendAnalyticsWinData();

        int score = GetLevelScore();
        int starNumber = 1;
        // With 5 stages and 5000 per stage the maximum is 25000, so 3 stars need 21250 and 2 stars
        // need 10500.
        if(score >= maxScoreSequence * currentLevel.totalStages * starPercent3)
        {
            starNumber = 3;
        } 
        else if(score >= maxScoreSequence * currentLevel.totalStages * starPercent2)
        {
            starNumber = 2;
        }
        int currentStars = PlayerPrefs.GetInt(currentLevel.name+"_STARS", 0);
        // Only an improvement is stored, and TOTAL_STARS grows by the difference: stored 1 and new
        // 3 adds 2.
        int starsGained = starNumber - currentStars;
        if(starNumber > currentStars)
        {
            PlayerPrefs.SetInt(currentLevel.name+"_STARS", starNumber);
        }
        if(starsGained > 0)
        {
            PlayerPrefs.SetInt("TOTAL_STARS", PlayerPrefs.GetInt("TOTAL_STARS", 0) + starsGained);
        }

        uiManager.OpenLock();
        // The running score leaves out the final stage until here; the end screen itself shows
        // GetLevelScore, which adds up every stage again.
        StartCoroutine(uiManager.SetMidLevelScore(currentScore, currentScore + GetStageScore(currentStage-1)));
        currentScore += GetStageScore(currentStage-1);
        yield return new WaitForSeconds(1f);
        uiManager.ShowCongrats();

        ShowCongratsAliens();

        yield return new WaitForSeconds(1f);

        StartCoroutine(ExitAliens());
        yield return new WaitForSeconds(1.5f);
        uiManager.HideCongrats();
        uiManager.ShowEndScreen();
        yield return StartCoroutine(uiManager.ShowScore(score, maxScoreSequence * currentLevel.totalStages, starPercent2, starPercent3));

        // CURRENT_LEVEL already holds the next level, so this jump to NextPressed happens after
        // finishing the level named 58.
        if(PlayerPrefs.GetInt("CURRENT_LEVEL", 1) == 59)
        {
            NextPressed();
        }
    }

    private void SendAnalyticsWinData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("TimeSpent", Time.time - levelStartedTime);
        data.Add("LevelNumber", currentLevel.name);
    }

    private IEnumerator ExitAliens()
    {
        // All slots are moved through the grandparent of the first slot.
        Transform aliensParent = alienList[0].transform.parent.parent;
        int counter = 0;
        while(counter < alienList.Length)
        {
            var alien = alienList[counter].transform.FindChild("Alien");
            alien.FindChild("AlienBase").GetComponent<Image>().enabled = false;
            alien.FindChild("Exit").GetComponent<Image>().enabled = true;
            alien.FindChild("Congrats").GetComponent<Image>().enabled = false;
            alien.FindChild("Eyes").gameObject.SetActive(false);
            alien.FindChild("Hypno").gameObject.SetActive(false);
            counter++;
        }
        float lerp = 0;
        Vector3 start = aliensParent.position;
        Vector3 end = new Vector3(aliensExit.position.x , aliensParent.position.y, aliensParent.position.z);
        // Moves the group to the x of aliensExit over about 3 seconds; Vector3.Lerp clamps the
        // final step past 1.
        while(lerp < 1)
        {
            lerp += Time.deltaTime/3f;
            aliensParent.position = Vector3.Lerp(start, end, lerp);
            yield return 0;
        }

    }

    private void ShowCongratsAliens()
    {
        for(int i = 0; i < alienList.Length; i++)
        {
            var alien = alienList[i].transform.FindChild("Alien");
            alien.FindChild("AlienBase").GetComponent<Image>().enabled = false;
            alien.FindChild("Congrats").GetComponent<Image>().enabled = true;
        }
        audioParent.FindChild("BestScore").GetComponent<AudioSource>().Play();
    }

    public void OptionsPressed()
    {
        PlaySound(buttonPress);
        StartCoroutine(LoadMain());
    }

    public void HomePressed()
    {
        PlaySound(buttonPress);
        StartCoroutine(LoadShipSelect());
    }

    /// <summary>
    /// CURRENT_LEVEL is set back to this level, since completion had already advanced it, and the
    /// reload makes Awake read it again.
    /// </summary>
    private IEnumerator ReloadLevel()
    {
        PlayerPrefs.SetInt("CURRENT_LEVEL", currentLevel.name);
        yield return StartCoroutine(screenController.FadeBlack(1));
        Application.LoadLevel(Application.loadedLevelName);
    }

    /// <summary>
    /// Replays the current stage; StartStage refills the lives.
    /// </summary>
    public void RetryPressed()
    {
        retrying = true;
        StartCoroutine(StartStage());
        uiManager.DisableRetry();
        uiManager.HideFailScreen();
    }

    public void ReplayPressed()
    {
        PlaySound(buttonPress);
        StartCoroutine(ReloadLevel());
    }

    public void NextPressed()
    {
        PlaySound(buttonPress);
        // Loads MainMenu with no fade and leaves the NEXT_PRESSED flag for that scene.
        PlayerPrefs.SetInt("NEXT_PRESSED", 1);
        Application.LoadLevel("MainMenu");
    }

    private IEnumerator LoadLevel(string levelName)
    {
        yield return StartCoroutine(screenController.FadeBlack(1));
        Application.LoadLevel(levelName);
    }

    /// <summary>
    /// Adds every stage score; a total of 0 or less becomes 1000.
    /// </summary>
    private int GetLevelScore()
    {
        int result = 0;
        for(int i = 0; i < timeCompletedList.Length; i++)
        {
            result += GetStageScore(i);
        }
        if(result <= 0)
        {
            result = 1000;
        }
        return result;
    }

    private int GetStageScore(int stage)
    {
        // Indexes outside the stored stages score 0.
        if(timeCompletedList.Length <= stage || stage < 0)
        {
            return 0;
        }
        
        // The tries values are ints, so the factor is 1 only with no try lost and 0 after any
        // miss; 10 seconds with full tries gives 5000-790 = 4210.
        return (maxScoreSequence - perSecondScoreReduction * timeCompletedList[stage]) * ((totalTries - triesLostList[stage])/totalTries);
    }

    /// <summary>
    /// Fades to black, then loads the "_Main" scene.
    /// </summary>
    private IEnumerator LoadMain()
    {
        yield return StartCoroutine(screenController.FadeBlack(1));
        Application.LoadLevel("_Main");
    }
    

    /// <summary>
    /// The lock state is saved before input is locked, so resuming cannot unlock a state that was
    /// already locked.
    /// </summary>
    public void PauseButtonPressed()
    {
        isPaused = true;
        PlaySound(buttonPress);
        if(started)
        {
            timeControl.ToggleClock();
            lockedBeforePause = lockInput;
            lockInput = true;
            lastAlienClick = -1f;
        }
        uiManager.pauseScreenParent.SetActive(true);
    }

    public void ResumeButtonPressed()
    {
        
        isPaused = false;
        PlaySound(buttonPress);
        if(started)
        {
            timeControl.ToggleClock();
            // During playback PlayStage unlocks input itself when it ends, so resume leaves the
            // lock alone then.
            if(!playing && !lockedBeforePause)
            {
                lockInput = false;
            }
            lastAlienClick = Time.time;
        }
        uiManager.pauseScreenParent.SetActive(false);
    }

    /// <summary>
    /// Locks input, shows the listen sign, applies weapon effects on weapon stages, plays each
    /// voice with a pause between, runs the mid-boss shuffle, then unlocks and starts the idle
    /// timer.
    /// </summary>
    private IEnumerator PlayStage()
    {
        lockInput = true;
        playing = true;
        // The slider is hidden only on the first playback of the first stage.
        bool showSlider = currentStage > 0 || helping || retrying;
        yield return StartCoroutine(uiManager.ShowListenSign(currentStage, showSlider));
        
        if(!helpWithoutWeapons && weaponPositions.Count > 0 && weaponPositions.Contains(currentStage))
        {
            yield return StartCoroutine(ShowWeaponEffects());
        }
       
        int i = 0;
        while(i < currentOrder.Count)
        {
            yield return new WaitForSeconds(timeBetweenAliens);
            // Pausing holds the sequence between voices; a voice already playing still finishes.
            while(isPaused)
            {
                yield return 0;
            }
            if(helping)
            {
                GlowAlien(currentOrder[i], true);
            }
            yield return StartCoroutine(currentOrder[i].ActivateVoice());
            if(helping)
            {
                GlowAlien(currentOrder[i], false);
            }
            i++;
        }

        
        // The hide step runs on every weapon stage, even when the replay skipped showing the
        // effects.
        if(weaponPositions.Count > 0 && weaponPositions.Contains(currentStage))
        {
            yield return StartCoroutine(HideWeaponEffects());
        }

        if(isMidBoss)
        {
            yield return StartCoroutine(ShowMidBossEffect());
        }
        
        // Started without waiting, so input unlocks while the sign hides.
        StartCoroutine(uiManager.HideListenSign());
        lastAlienClick = Time.time;
        lockInput = false;
        playing = false;
    }

    /// <summary>
    /// The intro plays only before any help in the stage; the effects are started without waiting
    /// for them.
    /// </summary>
    private IEnumerator ShowWeaponEffects()
    {
        if(!helpUsed)
        {
            yield return StartCoroutine(ShowIntro());
        }
        
        

        var type = currentLevel.specialWeaponList[0].type;
        // S_M_R shows all three effects; S_M shows monochrome and stabilizer, M_R monochrome and
        // remover, R_S remover and stabilizer, and Mono switches voices to mono.
        if(type == SpecialWeaponsType.S_M_R)
        {
            StartCoroutine(ShowMonoChromeEffect(true));
            StartCoroutine(ShowRemoverEffect(true));
            StartCoroutine(ShowStabilizerEffect(true));
        } 
        else 
        {
            if(type == SpecialWeaponsType.Monochrome || type == SpecialWeaponsType.S_M || type == SpecialWeaponsType.M_R)
            {
                StartCoroutine(ShowMonoChromeEffect(true));
            }
            if(type == SpecialWeaponsType.Remover || type == SpecialWeaponsType.R_S || type == SpecialWeaponsType.M_R)
            {
                StartCoroutine(ShowRemoverEffect(true));
            }
            if(type == SpecialWeaponsType.Stabilizer || type == SpecialWeaponsType.S_M || type == SpecialWeaponsType.R_S)
            {
                StartCoroutine(ShowStabilizerEffect(true));
            }
            if(type == SpecialWeaponsType.Mono)
            {
                StartCoroutine(ShowSoundMono(true));
            }
        }

        
    }

    /// <summary>
    /// Applies the same type mapping as ShowWeaponEffects with false, to undo each effect.
    /// </summary>
    private IEnumerator HideWeaponEffects()
    {
        
        var type = currentLevel.specialWeaponList[0].type;
        if(type == SpecialWeaponsType.S_M_R)
        {
            StartCoroutine(ShowMonoChromeEffect(false));
            StartCoroutine(ShowRemoverEffect(false));
            StartCoroutine(ShowStabilizerEffect(false));
        } 
        else 
        {
            if(type == SpecialWeaponsType.Monochrome || type == SpecialWeaponsType.S_M || type == SpecialWeaponsType.M_R)
            {
                StartCoroutine(ShowMonoChromeEffect(false));
            }
            if(type == SpecialWeaponsType.Remover || type == SpecialWeaponsType.R_S || type == SpecialWeaponsType.M_R)
            {
                StartCoroutine(ShowRemoverEffect(false));
            }
            if(type == SpecialWeaponsType.Stabilizer || type == SpecialWeaponsType.S_M || type == SpecialWeaponsType.R_S)
            {
                StartCoroutine(ShowStabilizerEffect(false));
            }
            if(type == SpecialWeaponsType.Mono)
            {
                StartCoroutine(ShowSoundMono(false));
            }
        }

        
        yield return 0;
    }

    /// <summary>
    /// Builds a random order of the slots' parent transforms, then swaps them in pairs.
    /// </summary>
    private IEnumerator ShowMidBossEffect()
    {
        
        yield return StartCoroutine(ShowIntro());
        List<Transform> aliens = new List<Transform>();
        List<GameObject> tempList = new List<GameObject>(alienList);
        while(aliens.Count < alienList.Length)
        {
            int randomAlien = UnityEngine.Random.Range(0, tempList.Count);
            aliens.Add(tempList[randomAlien].transform.parent);
            tempList.Remove(tempList[randomAlien]);
        }
        yield return StartCoroutine(ShuffleAlienList(aliens));
    }

    /// <summary>
    /// Swaps consecutive pairs at the same time: [C,A,D,B] swaps C with A and D with B, and with an
    /// odd count the last slot stays put.
    /// </summary>
    private IEnumerator ShuffleAlienList(List<Transform> aliens)
    {
        while(aliens.Count > 1)
        {
            Transform a1 = aliens[0];
            Transform a2 = aliens[1];
            StartCoroutine(SwitchAliens(a1, a2));
            aliens.Remove(a1);
            aliens.Remove(a2);
        }
        // Each swap takes about 0.5 seconds, so the one-second wait outlasts all of them.
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Only x is swapped; Mathf.Lerp clamps t, so both end exactly on the other's start.
    /// </summary>
    private IEnumerator SwitchAliens(Transform a1, Transform a2)
    {
        float start1 = a1.position.x;
        float start2 = a2.position.x;
        float lerp = 0;
        while(lerp < 1)
        {
            lerp += Time.deltaTime * 2f;
            a1.position = new Vector3(Mathf.Lerp(start1 , start2, lerp), a1.position.y, a1.position.z);
            a2.position = new Vector3(Mathf.Lerp(start2 , start1, lerp), a2.position.y, a2.position.z);
            yield return 0;
        }
    }

    /// <summary>
    /// Sets voice variation 1 on every alien.
    /// </summary>
    private IEnumerator ShowSoundVariation1(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            alienObj.GetComponentInChildren<AlienController>().SetVoiceVariation1(show);
        }
        yield return 0;
    }

    private IEnumerator ShowSoundVariation2(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            alienObj.GetComponentInChildren<AlienController>().SetVoiceVariation2(show);
        }
        yield return 0;
    }

    private IEnumerator ShowSoundVariation3(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            alienObj.GetComponentInChildren<AlienController>().SetVoiceVariation3(show);
        }
        yield return 0;
    }

    private IEnumerator ShowSoundVariation4(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            alienObj.GetComponentInChildren<AlienController>().SetVoiceVariation4(show);
        }
        yield return 0;
    }

    private IEnumerator ShowSoundMono(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            alienObj.GetComponentInChildren<AlienController>().SetVoiceMono(show);
        }
        yield return 0;
    }

    /// <summary>
    /// Only aliens that have a Stabilizer child are changed; their base image is hidden while the
    /// stabilizer image shows.
    /// </summary>
    private IEnumerator ShowStabilizerEffect(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            var alien = alienObj.GetComponentInChildren<AlienController>();
            var stabilizer = alien.transform.FindChild("Stabilizer");
            if(stabilizer != null)
            {
                alien.transform.FindChild("AlienBase").GetComponent<Image>().enabled = !show;
                stabilizer.GetComponent<Image>().enabled = show;
            }
        }
        yield return 0;
    }

    private IEnumerator ShowRemoverEffect(bool show)
    {
        foreach(GameObject alienObj in alienList)
        {
            var alien = alienObj.GetComponentInChildren<AlienController>();
            alien.transform.FindChild("Remover").GetComponent<Image>().enabled = show;
        }
        yield return 0;
    }

    private IEnumerator ShowMonoChromeEffect(bool show)
    {
        // The material is shared, so this greys or restores everything that uses it.
        greyMaterial.SetFloat("_EffectAmount", show ? 1 : 0);
        
        yield return 0;
    }

    /// <summary>
    /// Lights up the next expected alien until the blink stops, which happens on a click or on
    /// Help.
    /// </summary>
    private IEnumerator GlowNextAlien()
    {
        AlienController alien = null;
        foreach(GameObject alienObj in alienList)
        {
            alien = alienObj.GetComponentInChildren<AlienController>();
            if(currentOrder[currentAlien].Equals(alien))
            {
                alien.transform.FindChild("Glow").GetComponent<Image>().enabled = true;
                break;
            }
        }
        // Consecutive hints use up the count, and any gap refills it: with max 2, a hint at
        // position 3 after one at 2 leaves 1, while a hint at position 5 refills to 2.
        if(lastHelpUsed == currentAlien - 1)
        {
            currentHelpNumber--;
        } 
        else 
        {
            currentHelpNumber = maxHelpNumber;
        }
        lastHelpUsed = currentAlien;
        while(uiManager.blinkHelp)
        {
            yield return 0;
        }
        alien.transform.FindChild("Glow").GetComponent<Image>().enabled = false;
    }

    private void GlowAlien(AlienController alien, bool glow)
    {
        alien.transform.FindChild("Glow").GetComponent<Image>().enabled = glow;
    }

    private void Update()
    {
        // Escape quits the application.
        if(Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }

        // After timeToBlinkHelp seconds without a click while waiting for input, the help button
        // blinks once; setting the timer to -1 stops a repeat until the next click.
        if(!playing && !lockInput && lastAlienClick != -1f && Time.time - lastAlienClick > timeToBlinkHelp)
        {
            uiManager.blinkHelp = true;
            StartCoroutine(uiManager.BlinkHelp());
            lastAlienClick = -1f;
            if(currentHelpNumber > 0)
            {
                StartCoroutine(GlowNextAlien());
            }

        }

        // Pressing P runs the level-completion sequence at once.
        if(Input.GetKeyDown(KeyCode.P))
        {
            StartCoroutine(PlayCompletedLevel());
        }
    }

    private float levelStartedTime;

    public Animator bossAnimator;
}
