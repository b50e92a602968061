namespace Common
{
    /// <summary>
    /// 主机的 UDP 包计数
    /// </summary>
    public class UDPPackageCount
    {
    }
}
