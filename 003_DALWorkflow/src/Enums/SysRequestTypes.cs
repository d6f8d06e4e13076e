/*
 * Request type codes, each unique but sparse between 3 and 65 and not declared in value order.
 * Residence 37 matches enOtherWfRequestType, and IntroductionLetter 20, FinancialPayment 41 and
 * HousingEmployee 49 share numbers with WFRequestTypes.
 */
namespace DAL.Workflow
{
    public enum SysRequestTypes
    {
        Bonus = 15,
        ChangeEmployeeData = 35,
        IntroductionLetter = 20,
        GeneralRequest = 24,
        PrintBusinessCardRequest = 36,
        Maintenance = 3,
        Vehicle = 8,
        MedicalInquiry = 4,
        Residence = 37,
        MedicalInsuranceRegister = 54,
        MedicalInsuranceCancel = 38,
        Transfer = 29,
        FinancialPayment = 41,
        FinancialPaymentHr = 46,
        BackToWork = 39,
        NewJob = 26,
        Target = 42,
        JobOffer = 53,
        Assignment = 47,
        RenewContract = 48,
        HousingEmployee = 49,
        TimeSheet = 55,
        Purchases = 56,
        Scholarship = 34,
        ConslidatedPurchases = 57,
        EmployeeDelegation = 51,
        SocialCare = 65
    }
}
