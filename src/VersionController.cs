/*
 * Keeps one VersionController across scene loads and holds the inspector-chosen vehicle variant
 * with its cars and images. The first instance to wake becomes the static instance, survives scene
 * changes and alone calls RiseSdk.Instance.Init; later copies destroy their own object.
 */
using UnityEngine;

public class VersionController : MonoBehaviour
{

    public VersionType version;//版本类型
    public GameObject ShowCars;//展示车辆的根物体
    public GameObject[] RunningCars;//跑道上车辆集合
    public Sprite CoverImage;//游戏截图 
    public Sprite TitleImage;//标题图片
    public Sprite Garage_Left;//车库背景图
    public Sprite Garage_Right;

    /// <summary>
    /// Numbers are explicit because Unity stores the chosen variant by its value.
    /// </summary>
    public enum VersionType
    {
        Version_Taix = 0,
        Version_Bus = 1,
        Version_Limo = 2,
        Version_Truck = 3,
        Version_Tuk = 4,
        Version_BusPark = 5,
        Version_Army = 6,
        Version_DaJiaoChe = 7,
        Version_Offroad2 = 8
    }


    public static VersionController instance;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
            RiseSdk.Instance.Init();
        }
        else
        {
            GameObject.DestroyImmediate(gameObject);
        }

        // This also runs on a duplicate after its object is destroyed; only Version_Offroad2 logs
        // a notice.
        switch (version)
        {
            case VersionType.Version_Offroad2:
                Debug.Log("当前版本： "+version.ToString()+" ,请更改为1109/GameSence 场景");
                break;
            default:
                
                break;
        }
        
    }


    public void Start()
    {

    }

    /// <summary>
    /// Loads GameScene by name, whatever variant is set.
    /// </summary>
    public static void LoadVersionScene() {
        Application.LoadLevel("GameScene");
    }
}
