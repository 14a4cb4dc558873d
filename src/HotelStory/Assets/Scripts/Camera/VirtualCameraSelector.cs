/*
 * Switches which Cinemachine virtual camera is live by raising one camera's Priority and lowering
 * the others, since Cinemachine shows the highest-priority camera. Awake sets the starting
 * priorities, then ChangeCamera lowers the current camera, records the new index and raises the
 * requested one.
 */
using UnityEngine;
using Cinemachine;

public class VirtualCameraSelector : MonoBehaviour
{

    // 現在のカメラ番号を得る
    public int CurrentCameraNum()
    {
        return _currentCamera;
    }

    // 現在のカメラを得る
    public CinemachineVirtualCamera CurrentCamera()
    {
        return _virtualCameraList[_currentCamera];
    }

    // Cameraを変更する
    public void ChangeCamera(CinemachineVirtualCamera nextCamera)
    {
        Debug.Log("ChangeCamera");
        // nullチェック
        if (_virtualCameraList == null || _virtualCameraList.Length == 0)
        {
            return;
        }

        // 選択中のCameraのPriorityをさげる
        if (_currentCamera >= 0 && _currentCamera < _virtualCameraList.Length)
        {
            _virtualCameraList[_currentCamera].Priority = _unselectedPriority;
        }

        // 次に選択したいCameraを探す
        for (int i = 0; i < _virtualCameraList.Length; i++)
        {
            if (_virtualCameraList[i] == nextCamera)
            {
                // 選択中のCameraの番号を変更
                _currentCamera = i;
                break;
            }
            // This is reached only on the last pass without a match, and it sets the index to
            // Length, one past the end.
            if (i == _virtualCameraList.Length - 1)
            {
                _currentCamera = _virtualCameraList.Length;
                Debug.Log("カメラはリストにありません");
            }
        }
        // 新たに選択状態にする
        nextCamera.Priority = _selectedPriority;
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (_virtualCameraList != null && _virtualCameraList.Length != 0)
        {

        }
    }

    private void Awake()
    {

        // nullチェックと要素数チェック
        if (_virtualCameraList == null || _virtualCameraList.Length == 0)
        {
            return;
        }

        // Priorityの初期設定
        for (int i = 0; i < _virtualCameraList.Length; i++)
        {
            // _currentCamera starts at 0, so with the default values camera 0 gets 10 and every
            // other camera gets 0.
            _virtualCameraList[i].Priority = (i == _currentCamera) ? _selectedPriority : _unselectedPriority;
        }
    }

    /// <summary>カメラのリスト</summary>
    [SerializeField]
    private CinemachineVirtualCamera[] _virtualCameraList;
    /// <summary>ドア</summary>
    [SerializeField]
    private GameObject[] door;
    /// <summary>非表示時のPriority</summary>
    [SerializeField]
    private int _unselectedPriority;
    /// <summary>表示時のPriority</summary>
    [SerializeField]
    private int _selectedPriority = 10;
    /// <summary>現在のカメラ</summary>
    private int _currentCamera;
}
