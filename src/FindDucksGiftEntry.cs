/*
 * Entry for the find-ducks promotion. When the promotion exists, can show and has a current gift,
 * it shows the baby or mother icon by comparing the gift's product key with two fixed keys; a gift
 * matching neither hides both. The base update runs afterwards in every case.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindDucksGiftEntry : PromotionEntry
{
    [SerializeField] private Text _timeText = null;
    [SerializeField] private GameObject _babyIconObj = null;
    [SerializeField] private GameObject _motherIconObj = null;

    protected override IPromotion _promotion { get { return PromotionBase<PromotionFindDucks>.Instance; } }

    protected override Text timeText { get { return _timeText; } }

    public override void UpdateView()
    {
        if (PromotionBase<PromotionFindDucks>.Instance != null
            && PromotionBase<PromotionFindDucks>.Instance.CanShow
            && PromotionBase<PromotionFindDucks>.Instance.currentGift != null) {
            _babyIconObj.SetActive(PromotionBase<PromotionFindDucks>.Instance.currentGift.iapKey == "com.matchington.mansion.littleduck499");
            _motherIconObj.SetActive(PromotionBase<PromotionFindDucks>.Instance.currentGift.iapKey == "com.matchington.mansion.motherduck1199");
        }
        base.UpdateView();
    }
}
