/*
 * Two enums list the same achievements, and `Num` and `_NUM` give their counts (14 and 15).
 * `Achivements` adds `Smorgasbord` at index 10, so from `TechnicalPacifist` onward the same name
 * has a different integer in each enum.
 */
using UnityEngine;
public enum Achivement
{
    ToolAssisted,
    Elementary,
    Wanderer,
    KeepYourCool,
    StratosphericPicnic,
    JustDewIt,
    ThreeHoursDungeon,
    KeepinItJenny,
    NumberOneFan,
    CrayonPumping,
    TechnicalPacifist,
    TheHardWay,
    MasterfullyExecutedFailure,
    MyBrainIsLarge,
    Num
}

public enum Achivements
{
    ToolAssisted,
    Elementary,
    Wanderer,
    KeepYourCool,
    StratosphericPicnic,
    JustDewIt,
    ThreeHoursDungeon,
    KeepinItJenny,
    NumberOneFan,
    CrayonPumping,
    Smorgasbord,
    TechnicalPacifist,
    TheHardWay,
    MasterfullyExecutedFailure,
    MyBrainIsEnormous,
    _NUM
}
