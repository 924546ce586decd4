/*
 * View model flags that BootstrapTagHelper reads: whether the page loads Bootstrap itself, and
 * whether markup is downgraded to the older Bootstrap and Font Awesome class names.
 */
namespace Kit.Helpers;

public class BaseViewModel
{
    public bool NeedLoadBootstrap { get; set; }
    public bool NeedDowngradeBootstrap { get; set; }
    public bool NeedDowngradeFaIcons { get; set; }
}
