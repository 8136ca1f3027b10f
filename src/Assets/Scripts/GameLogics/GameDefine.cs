public static class GameDefine
{
    public static class ViewerType
    {
        // 바이커(월드) 시청자의 돈은 3D 좌표에서 날아온다.
        public const EvntGameObtainMoney.SrcType BIKER = EvntGameObtainMoney.SrcType.World;
    }
}
