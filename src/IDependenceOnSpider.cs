/// <summary>
/// Gets the spider entity once it exists.
/// </summary>
public interface IDependenceOnSpider
{
    void SetSpider(SpiderEntity spider);
}
