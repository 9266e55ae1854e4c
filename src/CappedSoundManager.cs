/*
 * Limits how many zombie sounds play together. Zombies are queued in static lists, and one looping
 * coroutine per list plays a sound for each queued zombie in turn. Start sets the caps (10 scrape
 * entries, 4 per walk list), creates six lists and starts one loop for each, every loop with its
 * own step delay. addList and removeList use mode true for the scrape list; with mode false they
 * pick a walk list from za.type, and several types share one list. The lists are static and only
 * created in Start, so addList and removeList rely on Start having run first.
 */
using UnityEngine;
using System.Collections;

public class CappedSoundManager : MonoBehaviour
{
    /// <summary>
    /// Type codes compared with ZombieAction.type. HEADLESS_SHEPHERD_ZOMBIE uses 55 instead of the
    /// next value in the sequence.
    /// </summary>
    private const int NORMAL_ZOMBIE = 0;
    private const int HELMET_ZOMBIE = 1;
    private const int BUTCHER_ZOMBIE = 2;
    private const int DOG_ZOMBIE = 3;
    private const int SWAZ_ZOMBIE = 4;
    private const int SHEPHERD_ZOMBIE = 5;
    private const int HEADLESS_SHEPHERD_ZOMBIE = 55;
    private const int BOSS_ZOMBIE = 6;
    private const int FOO_ZOMBIE = 7;
    private const int BAR_ZOMBIE = 8;

    private static ArrayList scrapeds;
    private static ArrayList normalZombieWalks;
    private static ArrayList butcherZombieWalks;
    private static ArrayList dogZombieWalks;
    private static ArrayList shepherdZombieWalks;
    private static ArrayList headlessShepherdZombieWalks;
    /// <summary>
    /// These caps are public and static, but Start overwrites them each time it runs.
    /// </summary>
    public static int cappedScrapedCount;
    public static int cappedWalkCount;
    private GM G;
    
    void Start () {
        G = GM.Instance;
        cappedScrapedCount = 10;
        cappedWalkCount = 4;

        // The constructor argument only sets the starting capacity, and an ArrayList grows past
        // it. The cap is applied by the loop count in playSoundLoop, not by the lists.
        scrapeds = new ArrayList(cappedScrapedCount);
        normalZombieWalks = new ArrayList(cappedWalkCount);
        butcherZombieWalks = new ArrayList(cappedWalkCount);
        dogZombieWalks = new ArrayList(cappedWalkCount);
        shepherdZombieWalks = new ArrayList(cappedWalkCount);
        headlessShepherdZombieWalks = new ArrayList(cappedWalkCount);
        StartCoroutine(playSoundLoop(cappedScrapedCount, scrapeds, 0.254f, true));
        StartCoroutine(playSoundLoop(cappedWalkCount, normalZombieWalks, 2.425f, false));
        StartCoroutine(playSoundLoop(cappedWalkCount, butcherZombieWalks, 5.089f, false));
        StartCoroutine(playSoundLoop(cappedWalkCount, dogZombieWalks, 0.647f, false));
        StartCoroutine(playSoundLoop(cappedWalkCount, shepherdZombieWalks, 0.630f, false));
        StartCoroutine(playSoundLoop(cappedWalkCount, headlessShepherdZombieWalks, 1.23f, false));
    }
    /// <summary>
    /// Returns a value between delay and seven sixths of delay; for example, 0.6 gives a value from
    /// 0.6 to 0.7.
    /// </summary>
    private float randomDelay(float delay)
    {
        return Random.Range(delay, delay + delay / 6);
    }
    /// <summary>
    /// Plays one sound for each index below count and waits delay after each one. It stops early
    /// when the list has no entry at index i, so only the first count zombies are heard. Example:
    /// with 6 normal walkers and count 4, entries 0–3 sound 2.425 s apart, then there is one more
    /// 2.425 s wait.
    /// </summary>
    private IEnumerator playSoundLoop(int count, ArrayList arrayList, float delay, bool mode )
    {
        for (int i = 0; i < count; i++)
        {
            if (arrayList.Count - 1 < i) break;
            ZombieAction za = (ZombieAction)arrayList[i];
            if (mode)
                za.scrapedSound();
            else
                za.walkSound();
            yield return new WaitForSeconds(delay);
        }
        yield return new WaitForSeconds (delay);
        // Each pass ends by starting a fresh coroutine instead of looping, so a list that grows or
        // shrinks is read again on the next pass.
        StartCoroutine(playSoundLoop(count, arrayList, delay, mode));
    }
    /// <summary>
    /// With mode true only the scrape list is checked, whatever the type. Type codes not listed
    /// return false.
    /// </summary>
    private static bool checkContains(ZombieAction za, bool mode)
    {
        int type = za.type;
        if (mode)
            return scrapeds.Contains(za);
        switch (type)
        {
            case NORMAL_ZOMBIE:
            case HELMET_ZOMBIE:
            case SWAZ_ZOMBIE:
            case FOO_ZOMBIE:
            case BAR_ZOMBIE:
                return normalZombieWalks.Contains(za);
            case BUTCHER_ZOMBIE:
            case BOSS_ZOMBIE:
                return butcherZombieWalks.Contains(za);
            case DOG_ZOMBIE:
                return dogZombieWalks.Contains(za);
            case SHEPHERD_ZOMBIE:
                return shepherdZombieWalks.Contains(za);
            case HEADLESS_SHEPHERD_ZOMBIE:
                return headlessShepherdZombieWalks.Contains(za);
            default:
                return false;
        }
    }
    public static void addList(ZombieAction za, bool mode)
    {
        // A zombie already in the target list is not added a second time. A zombie with an unknown
        // type is not added to any list.
        if (checkContains(za, mode)) return;

        if (mode)
            scrapeds.Add(za);
        else
        {
            int type = za.type;
            switch (type)
            {
                case NORMAL_ZOMBIE:
                case HELMET_ZOMBIE:
                case SWAZ_ZOMBIE:
                case FOO_ZOMBIE:
                case BAR_ZOMBIE:
                    normalZombieWalks.Add(za);
                    break;
                case BUTCHER_ZOMBIE:
                case BOSS_ZOMBIE:
                    butcherZombieWalks.Add(za);
                    break;
                case DOG_ZOMBIE:
                    dogZombieWalks.Add(za);
                    break;
                case SHEPHERD_ZOMBIE:
                    shepherdZombieWalks.Add(za);
                    break;
                case HEADLESS_SHEPHERD_ZOMBIE:
                    headlessShepherdZombieWalks.Add(za);
                    break;
                default:
                    break;

            }
        }
    }
    /// <summary>
    /// ArrayList.Remove does nothing when the item is absent, so removing a zombie that was never
    /// added leaves the lists unchanged.
    /// </summary>
    public static void removeList(ZombieAction za, bool mode)
    {
        if (mode)
            scrapeds.Remove(za);
        else
        {
            int type = za.type;
            switch (type)
            {
                case NORMAL_ZOMBIE:
                case HELMET_ZOMBIE:
                case SWAZ_ZOMBIE:
                case FOO_ZOMBIE:
                case BAR_ZOMBIE:
                    normalZombieWalks.Remove(za);
                    break;
                case BUTCHER_ZOMBIE:
                case BOSS_ZOMBIE:
                    butcherZombieWalks.Remove(za);
                    break;
                case DOG_ZOMBIE:
                    dogZombieWalks.Remove(za);
                    break;
                case SHEPHERD_ZOMBIE:
                    shepherdZombieWalks.Remove(za);
                    break;
                case HEADLESS_SHEPHERD_ZOMBIE:
                    headlessShepherdZombieWalks.Remove(za);
                    break;
                default:
                    break;
            }
        }
    }
}
