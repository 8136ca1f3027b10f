using UnityEngine;

//로비 메뉴 - 차고: 들어오면 Panel 을 보이고 나가면 숨긴다.
public class LobbyGarage : LobbyMenu
{
    private GameObject _panel;
    private LobbyGameReadyButton _readyButton;

    //씬이 패널을 차고 컴포넌트 다음에 붙이므로 Start 에서 찾는다.
    void Start()
    {
        Transform tr_panel = transform.FindChild("Panel");
        if (tr_panel != null)
        {
            _panel = tr_panel.gameObject;
        }
        _readyButton = GetComponentInChildren<LobbyGameReadyButton>(true);
        EventManager.Instance.AddListener<EvntLobbySelectVehicle>(OnEvent);
        EventManager.Instance.AddListener<EvntLobbyAcquiredVehicle>(OnEvent);
    }

    public override Common.LobbyMenuType GetMenuType()
    {
        return Common.LobbyMenuType.Garage;
    }

    public override void OnEnter()
    {
        if (_panel != null)
        {
            _panel.SetActive(true);
        }
    }

    public override void OnExit()
    {
        if (_panel != null)
        {
            _panel.SetActive(false);
        }
    }

    //가진 차량이 골라져 있을 때만 게임을 준비할 수 있다.
    private void UpdateReadyButton(string vehicle_key)
    {
        if (_readyButton == null)
        {
            return;
        }

        if (CoreManager.Instance.IsOwnedVehicle(vehicle_key))
        {
            _readyButton.Unlock();
        }
        else
        {
            _readyButton.Lock();
        }
    }

    //고른 차량: 가진 차량이면 현재 차량이 된다.
    private void OnEvent(EvntLobbySelectVehicle e)
    {
        if (e.VehicleData == null)
        {
            return;
        }

        CoreManager.Instance.SelectVehicle(e.VehicleData.Key);
        UpdateReadyButton(e.VehicleData.Key);
    }

    private void OnEvent(EvntLobbyAcquiredVehicle e)
    {
        UpdateReadyButton(e.VehicleKey);
    }
}
