/*
 * Defines numeric channel action codes; the values skip 1111004.
 */
namespace Briviro
{
    public enum ChannelActionType
    {
        Register = 1111001, // 注册
        Certificate = 1111002,
        Download = 1111003,
        Install = 1111005 // 开始安装
    }
}
