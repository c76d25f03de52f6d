using System.Linq;
using UnityEngine;

/// <summary>
/// Time-shuttle tickets for a lead who has died with none left: the tickets held and the ticket
/// pack on sale. Buying goes through ShuttlePurchase for the day the death page shows, which comes
/// back to the diary; Back returns to the death page.
/// </summary>
public class ShuttleView : UIView
{
    public UISprite head;
    public UILabel nameLabel;
    public UILabel ticketCountLabel;
    public UILabel priceLabel;
    public UILabel bonusLabel;

    private Character cha;

    public override void OnShowSetup(params object[] obj)
    {
        cha = (Character)obj[0];
        head.spriteName = cha.headIcon;
        nameLabel.text = cha.chaData.fullName;
        ticketCountLabel.text = GameReach.instance.GetShuttleCount().ToString();
        PurchaseItem ticket = GameDataManager.instance.purchaseItemDic.Values.FirstOrDefault(item => item.itemType == PurchaseItem.ItemType.Ticket);
        priceLabel.text = ticket != null ? ticket.price + " " + ticket.currencyCode : string.Empty;
        bonusLabel.text = ticket != null ? ticket.bonusTickets.ToString() : string.Empty;
    }

    protected override void OnWillShow()
    {
        base.OnWillShow();
        AudioManager.PlaySFX(SoundID.UI_open);
    }

    public override void OnBackPressed()
    {
        OnClickBack();
    }

    public void OnClickBuy()
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_select_a);
        new ShuttlePurchase(UIController.instance.GetUI<NoteBookView>().currentDay).PurchaseShuttle();
    }

    public void OnClickBack()
    {
        if (!CanClick)
        {
            return;
        }
        AudioManager.PlaySFX(SoundID.UI_close);
        UIController.instance.Show<NoteBookView>(cha, UIController.instance.GetUI<NoteBookView>().currentDay);
    }
}
