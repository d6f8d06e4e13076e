/*
 * Balance period codes 1 to 21 with no gaps. Numbered variants are separate codes: CurrentMonth
 * runs 15 to 18, while AlreadyAccumulated2 to AlreadyAccumulated4 sit at 19 to 21, apart from
 * AlreadyAccumulated at 1.
 */
namespace DAL.Workflow
{
    public enum VacBalanceCalcPeriod
    {
        AlreadyAccumulated = 1,
        BeforeStartPeriodTransaction = 2,
        BeforeStartPeriodTransaction2 = 3,
        BeforeStartPeriodTransaction3 = 4,
        BeforeStartPeriodTransaction4 = 5,
        CloseYear1 = 6,
        CloseYear2 = 7,
        CloseYear3 = 8,
        CloseYear4 = 9,
        LastClosedPeriod = 10,
        LastClosedPeriod2 = 11,
        LastClosedPeriod3 = 12,
        LastClosedPeriod4 = 13,
        Lastclosedcalendarperiod = 14,
        CurrentMonth = 15,
        CurrentMonth2 = 16,
        CurrentMonth3 = 17,
        CurrentMonth4 = 18,
        AlreadyAccumulated2 = 19,
        AlreadyAccumulated3 = 20,
        AlreadyAccumulated4 = 21
    }
}
