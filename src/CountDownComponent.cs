using UnityEngine;

/// <summary>
/// A countdown on a UI object: with CdId, its UISprite is filled by the part of that cooldown left;
/// else its UILabel shows the time left until EndStamp (server GMT seconds) as "hh:mm:ss".
/// </summary>
public class CountDownComponent : MonoBehaviour
{
    public int? CdId;
    public int EndStamp;

    void Update()
    {
        if (CdId.HasValue)
        {
            UISprite sprite = GetComponent<UISprite>();
            CoolDownMan.CoolDown cd;
            if (sprite != null && CoolDownMan.Data.TryGetValue(CdId.Value, out cd))
                sprite.fillAmount = cd.Total > 0f ? CoolDownMan.Remain(CdId.Value) / cd.Total : 0f;
            return;
        }
        UILabel label = GetComponent<UILabel>();
        if (label == null) return;
        int left = Mathf.Max(0, EndStamp - ECGameInst.Instance.TimeMgr.GetServerGMTTime());
        label.text = (left / 3600).ToString("D2") + ":" + (left / 60 % 60).ToString("D2") + ":" + (left % 60).ToString("D2");
    }
}
