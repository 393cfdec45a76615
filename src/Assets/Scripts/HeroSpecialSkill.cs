//角色特技：只从地图数据的整数转换而来
public enum HeroSpecialSkill
{
}
