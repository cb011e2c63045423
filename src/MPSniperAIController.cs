/// <summary>
/// Flying-AI base controller type with nothing added to it.
/// </summary>
public class MPSniperAIController : MPBaseAIController
{
}
