using UnityEngine;

// One kind of tooltip shown on its controller's tooltip panel; each kind fills the panel itself.
public abstract class CommonTooltipComponent
{
    protected TooltipController parentController_;
    protected GameObject tooltipPanel_;

    public CommonTooltipComponent(TooltipController parentController)
    {
        parentController_ = parentController;
    }

    public virtual void Start()
    {
        tooltipPanel_ = parentController_.TooltipPanel;
    }

    public abstract void DisplaySpecificTooltip();
}
