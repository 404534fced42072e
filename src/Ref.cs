/*
 * Holds the sprite and prefab lists for card faces, glows, blank cards, trump marks and particle
 * explosions, reached through the static Instance set in Awake. DataManager.typeGame chooses
 * between the Uno lists and the standard ones. Awake draws one random blank-card index that
 * GetCardVide reuses for the object's lifetime. The explosion getters each pick a random prefab
 * and log its name.
 */
using net.galvevel;
using UnityEngine;

public class Ref : MonoBehaviour
{
    public static Ref Instance;

    [SerializeField] private Sprite[] ListCardImage;
    [SerializeField] private Sprite[] ListCardUno;
    [SerializeField] private Sprite[] ListCardGlow;
    [SerializeField] private Sprite[] ListCardVide;
    [SerializeField] private Sprite[] ListCardVideUno;
    [SerializeField] private Sprite[] TarneebG;
    [SerializeField] private GameObject[] GO_PrefabPatriclesExplosionBad;
    [SerializeField] private GameObject[] GO_PrefabPatriclesExplosionGood;

    private int indexCardVide;

    void Awake()
    {
        Instance = this;
        // The index is drawn against the same list GetCardVide reads, so it stays in range while
        // typeGame matches its value at Awake.
        if (DataManager.typeGame == GameCode.gameUno)
        {
            indexCardVide = Random.Range(0, ListCardVideUno.Length);
        }
        else
        {
            indexCardVide = Random.Range(0, ListCardVide.Length);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public Sprite GetCardImage(int i)
    {
        if (DataManager.typeGame == GameCode.gameUno)
        {
            return ListCardUno[i];
        }

        return ListCardImage[i];
    }


    public Sprite GetCardGlow(int i)
    {
        return ListCardGlow[i];
    }

    public Sprite GetCardVide()
    {
        if (DataManager.typeGame == GameCode.gameUno)
        {
            return ListCardVideUno[indexCardVide];
        }

        return ListCardVide[indexCardVide];
    }

    public Sprite GetTarneebG(string tarneeb)
    {
        // "C" maps to slot 0, "P" to 1 and "K" to 2; any other string, including null, falls to
        // slot 3.
        switch (tarneeb)
        {
            case "C":
                return TarneebG[0];
            case "P":
                return TarneebG[1];
            case "K":
                return TarneebG[2];
            default:
                return TarneebG[3];
        }
    }

    public GameObject GetPrefabPatriclesExplosionBad()
    {
        int idx = Random.Range(0, GO_PrefabPatriclesExplosionBad.Length);
        // Clears the developer console before logging which prefab was chosen.
        Debug.ClearDeveloperConsole();
        Log.w($"ExplosionBad {GO_PrefabPatriclesExplosionBad[idx].name}", 5);
        return GO_PrefabPatriclesExplosionBad[idx];
    }

    public GameObject GetPrefabPatriclesExplosionGood()
    {
        int idx = Random.Range(0, GO_PrefabPatriclesExplosionGood.Length);
        Debug.ClearDeveloperConsole();
        Log.w($"ExplosionGood {GO_PrefabPatriclesExplosionGood[idx].name}", 5);
        return GO_PrefabPatriclesExplosionGood[idx];
    }
}
