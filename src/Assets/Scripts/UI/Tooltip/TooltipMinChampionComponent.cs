/*
 * Tooltip variant that shows its panel and fills the panel's descText label with the localized
 * minimum-champion text.
 */
using UnityEngine.UI;
using PelbeLor.Library;

public class TooltipMinChampionComponent : CommonTooltipComponent
{
    public TooltipMinChampionComponent(TooltipController parentController)
        : base(parentController)
    {
    }

    public override void Start()
    {
        base.Start();
    }

    public override void DisplaySpecificTooltip()
    {
        // The panel is activated first, then its TooltipText component is used to find the label
        // by name.
        tooltipPanel_.gameObject.SetActive(true);

        TooltipText tooltipText = tooltipPanel_.GetComponent<TooltipText>();
        Text descText = tooltipText.Find<Text>("descText");

        descText.text = LogicDataManager.Instance.StringBagStorage.GetString("MyUi_Tooltip_Text_MinimumChampion");
    }
}
