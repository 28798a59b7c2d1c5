/*
 * Runs a line-up round: each reset picks, per level, how many line-up ponies are fakes and whether
 * a fake Twi appears, then shuffles which sprite each slot shows. The probs table drives both
 * draws through DistrRand. Interact and shoot calls come in with a slot ID and are passed on to
 * Manager with that slot's character, script and fake flag. Shooting fakes and killing the fake
 * Twi fill solveVals and twiSolved, which Solved checks. Start must run before ResetLineup, since
 * it builds every array.
 */
using UnityEngine;

public class LineupManager : MonoBehaviour
{
    Manager manager;
    GameObject[] linePoneObjects;
    PonyInteractable[] linePones;
    [SerializeField] GameObject fakeTwiObject;
    PonyInteractable fakeTwi;
    [SerializeField] Sprite[] characterSprites;
    [SerializeField] Sprite bloodSprite, crumbleSprite;
    [SerializeField] GameObject realTwiObj;
    SpriteRenderer realTwiSpriteRenderer;
    Sprite realTwiOrigSprite;
    int arrLen;
    /// <summary>
    /// Indexed [row, level - 1], so levels run 1 to 7. In row 0 the position drawn is the fake
    /// count. In row 1 any position above 0 means a fake Twi appears.
    /// </summary>
    float[,][] probs; //[0,x] are fake probabilities, [1,x] are twi probabilities
    bool[] fakes;
    /// <summary>
    /// True once a slot needs nothing more: genuine ponies start true and fakes turn true when
    /// shot.
    /// </summary>
    bool[] solveVals;
    int[] characterIDs;
    /// <summary>
    /// Has one slot past the line-up, used by the fake Twi at index twiID. This fits when arrLen is
    /// 7.
    /// </summary>
    int[] scriptIDs;
    int charScriptCount;
    int twiID;
    bool twiSolved;

    void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
        linePoneObjects = GameObject.FindGameObjectsWithTag("LinePone");
        arrLen = linePoneObjects.Length;
        linePones = new PonyInteractable[arrLen];
        characterIDs = new int[arrLen];
        solveVals = new bool[arrLen];
        fakes = new bool[arrLen];
        for (int i = 0; i < arrLen; i++)
        {
            linePones[i] = linePoneObjects[i].GetComponent<PonyInteractable>();
            // Slot IDs run 0 to arrLen - 1. lineID equals twiID only for the fake Twi while arrLen
            // is at most 7.
            linePones[i].SetID(i);
            linePones[i].SetBoxActive(true);
            linePones[i].SetLowerRenderOrder(false);
            // characterSprites needs at least arrLen entries here, plus index twiID for the fake
            // Twi.
            linePones[i].SetSprite(characterSprites[i]);
            characterIDs[i] = i;
            fakes[i] = false;
        }
        fakeTwi = fakeTwiObject.GetComponent<PonyInteractable>();
        twiID = 7;
        // Starts with no fake Twi in play, so Solved can pass before any reset.
        twiSolved = true;
        fakeTwi.SetID(twiID);
        fakeTwi.SetBoxActive(false);
        fakeTwi.SetSpriteActive(false);
        realTwiSpriteRenderer = realTwiObj.GetComponent<SpriteRenderer>();
        realTwiOrigSprite = realTwiSpriteRenderer.sprite;

        probs = new float[2, 7][];
        probs[0, 0] = new float[] { 0.2f, 0.8f }; //level 1
        probs[1, 0] = new float[] { 1f };

        probs[0, 1] = new float[] { 0.8f, 0.2f }; //level 2
        probs[1, 1] = new float[] { 1f };

        probs[0, 2] = new float[] { 0.1f, 0.4f, 0.5f }; //level 3
        probs[1, 2] = new float[] { 1f };

        probs[0, 3] = new float[] { 0.2f, 0.2f, 0.6f }; //level 4
        probs[1, 3] = new float[] { 0.9f, 0.1f };

        probs[0, 4] = new float[] { 0.3f, 0.1f, 0.3f, 0.3f }; //level 5
        probs[1, 4] = new float[] { 0.8f, 0.2f };

        probs[0, 5] = new float[] { 0.1f, 0.1f, 0.1f, 0.3f, 0.4f }; //level 6
        probs[1, 5] = new float[] { 0.7f, 0.3f };

        probs[0, 6] = new float[] { 0.1f, 0.1f, 0.1f, 0.1f, 0.3f, 0.3f }; //level 7
        probs[1, 6] = new float[] { 0.5f, 0.5f };

        scriptIDs = new int[arrLen + 1];
        charScriptCount = 5;
    }

    void Update()
    {

    }

    public void ResetLineup(int level)
    {
        fakes = GetFakes(level);
        ShuffleCharIDs();
        for (int i = 0; i < arrLen; i++)
        {
            // fakes and solveVals stay indexed by slot. Only the shown sprite and the character ID
            // reported to Manager follow the shuffle.
            int j = characterIDs[i];
            scriptIDs[i] = GetScriptID();
            linePones[i].SetBoxActive(true);
            linePones[i].SetLowerRenderOrder(false);
            linePones[i].SetSprite(characterSprites[j]);
            if (fakes[i]) { solveVals[i] = false; }
            else { solveVals[i] = true; }
        }
        // Example for level 4 with {0.9, 0.1}: a roll of 0.95 passes 0.9, lands in position 1, and
        // spawns the fake Twi.
        if (DistrRand(probs[1, level - 1]) > 0)
        {
            fakeTwi.SetBoxActive(true);
            fakeTwi.SetLowerRenderOrder(false);
            fakeTwi.SetSpriteActive(true);
            fakeTwi.SetSprite(characterSprites[twiID]);
            twiSolved = false;
            scriptIDs[twiID] = GetScriptID();
        }
        else
        {
            fakeTwi.SetBoxActive(false);
            fakeTwi.SetSpriteActive(false);
            twiSolved = true;
        }
    }

    void ShuffleCharIDs()
    {
        //Fisher-Yates algorithm
        for (int i = characterIDs.Length - 1; i > 0; i--)
        {
            int temp = characterIDs[i];
            // The integer Random.Range excludes its upper bound, so j falls in 0..i.
            int j = Random.Range(0, i + 1);
            if (j == i + 1) { j = 0; }
            characterIDs[i] = characterIDs[j];
            characterIDs[j] = temp;
        }
    }

    int GetScriptID()
    {
        return Random.Range(0, charScriptCount);
    }

    bool[] GetFakes(int level)
    {
        // Example for level 3 with {0.1, 0.4, 0.5}: a roll of 0.45 first fits under the running
        // sum 0.5, so there is 1 fake.
        int fakeCount = DistrRand(probs[0, level - 1]);
        return PickRand(fakeCount);
    }

    int DistrRand(float[] parts)
    {
        // Returns the first position whose running sum reaches the roll. If float rounding leaves
        // the total below the roll, it falls back to 0.
        float rand = Random.Range(0, 1.0f);
        int ret = 0;
        float sum = 0f;
        for (int i = 0; i < parts.Length; i++)
        {
            sum += parts[i];
            if (rand <= sum)
            {
                ret = i;
                break;
            }
        }
        return ret;
    }

    bool[] PickRand(int count)
    {
        bool[] ret = new bool[arrLen];
        int iter = 0;
        // Rerolls on repeats until count distinct slots are marked, so count must not exceed
        // arrLen or the loop never ends.
        while (iter < count)
        {
            int x = Random.Range(0, arrLen);
            if (!ret[x])
            {
                ret[x] = true;
                iter++;
            }
        }
        return ret;
    }

    public void PoneInteract(int lineID)
    {
        if (lineID == twiID)
        {
            // The fake Twi is always reported as a fake.
            manager.PonyInteract(twiID, scriptIDs[twiID], true);
        }
        else
        {
            manager.PonyInteract(characterIDs[lineID], scriptIDs[lineID], fakes[lineID]);
        }
    }

    public void PoneShoot(int lineID)
    {
        if (lineID == twiID)
        {
            manager.PonyShoot(twiID, false, true);
        }
        else
        {
            bool fake = fakes[lineID];
            if (fake)
            {
                // Shooting a genuine pony leaves its solveVals entry as true. Only shooting a fake
                // changes state here.
                solveVals[lineID] = true;
            }
            manager.PonyShoot(lineID, fake, false);
        }
    }

    public bool GetTwiSolved()
    {
        return twiSolved;
    }

    public void KillTwi()
    {
        fakeTwi.SetBoxActive(false);
        fakeTwi.SetSprite(crumbleSprite);
        fakeTwi.SetLowerRenderOrder(true);
        twiSolved = true;
    }

    public void KillPoneEffects(int lineID)
    {
        PonyInteractable thisPone = linePones[lineID];
        thisPone.SetBoxActive(false);
        thisPone.SetLowerRenderOrder(true);
        // Fakes crumble and genuine ponies bleed. Both lose their interaction box and drop in
        // render order.
        if (fakes[lineID])
        {
            thisPone.SetSprite(crumbleSprite);
        }
        else
        {
            thisPone.SetSprite(bloodSprite);
        }
    }

    public bool Solved()
    {
        // Needs the fake Twi dealt with and every slot true. One unshot fake is enough to fail.
        if (!twiSolved) { return false; }
        bool ret = true;
        foreach (bool val in solveVals)
        {
            if (!val)
            {
                ret = false;
                break;
            }
        }
        return ret;
    }

    public void RealTwiSpriteKill()
    {
        realTwiSpriteRenderer.sprite = bloodSprite;
    }

    public void RealTwiSpriteReset()
    {
        realTwiSpriteRenderer.sprite = realTwiOrigSprite;
    }
}
