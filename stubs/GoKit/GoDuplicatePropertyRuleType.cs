// Stand-in for GoKit's GoDuplicatePropertyRuleType: what Go does when two tweens animate the same property.
/// <summary>What happens when a new tween animates a property of a target that a running tween already animates.</summary>
public enum GoDuplicatePropertyRuleType
{
    /// <summary>Both tweens keep the property.</summary>
    None,
    /// <summary>The running tween loses the property; the new one takes it.</summary>
    RemoveRunningProperty
}
