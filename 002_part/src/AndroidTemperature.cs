using UnityEngine;

public class AndroidTemperature
{
    public static float Get()
    {

        return 0f;
    }
}
