/// <summary>
/// Behaviour-tree AI controller that adds nothing to EHAIController2_0's tick or setup.
/// </summary>
public class EHAIGuraController : EHAIController2_0
{
    
}
