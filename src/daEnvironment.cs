// Device environment settings; DataManager only creates it, nothing reads it yet.
public class daEnvironment
{
}
