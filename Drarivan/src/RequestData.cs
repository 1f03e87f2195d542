/// <summary>
/// Plain data holder pairing a number with a name.
/// </summary>
public class RequestData
{
        public int number;
        public string name;
}
