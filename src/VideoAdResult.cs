/// <summary>
/// How a rewarded video ended; only Finished earns the reward.
/// </summary>
public enum VideoAdResult
{
    Finished,
    Skipped,
    Failed
}
