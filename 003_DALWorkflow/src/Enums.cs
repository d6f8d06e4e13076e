namespace DAL.Workflow
{
    /// <summary>
    /// The values start at 1, not 0, so a default(Languages) of 0 is not a defined language.
    /// </summary>
    public enum Languages
    {
        Arabic = 1, English = 2
    }
    /// <summary>
    /// Approver roles. The numbers are explicit and not contiguous: 3 to 9 and 14 are unused. Any
    /// stored or compared integer depends on these exact values, so a member must never be
    /// renumbered, and a new one needs a number not already taken. Both SectionManager and
    /// DepartmentManager carry the same Arabic label, yet they are distinct values (1 and 16).
    /// </summary>
    public enum PersonalUserType
    {
        ///<summary>
        ///موظف
        /// </summary>
       Employee = 0,
        ///<summary>
        ///مدير قسم
        /// </summary>
        SectionManager = 1,
        ///<summary>
        ///المدير المباشر
        /// </summary>
        DirectManager = 2,
        ///<summary>
        ///مدير الموارد البشريه
        /// </summary>
        HRManager = 10,
        ///<summary>
        ///مدير مالي
        /// </summary>
        FCManager = 11,
        ///<summary>
        ///المدير العام
        /// </summary>
        GM = 12,
        ///<summary>
        ///الرئيس التنفيذي
        /// </summary>
        CEO = 13,
        ///<summary>
        ///مستخدم معين
        /// </summary>
        SpecifiedUser = 15,
        ///<summary>
        ///مدير قسم
        /// </summary>
        DepartmentManager = 16,
        ///<summary>
        ///مدير الادارة
        /// </summary>
        DivisionManager = 17,
        ///<summary>
        /// مدير الموقع
        /// </summary>
        LocationManager =18,
        /// <summary>
        /// مدير القسم الاخر
        /// </summary>
        OtherSectionManager = 19,
        /// <summary>
        /// مدير الادارة الاخر
        /// </summary>
        OtherDepartmentManager =20,
        /// <summary>
        /// مدير ادارة اخر
        /// </summary>
        OtherDivisionManager = 21,
        /// <summary>
        /// أمين مستودع
        /// </summary>
        StoreKeeper = 22,
        /// <summary>
        /// يدير ادارة شؤون الموظفين
        /// </summary>
        DivisionPersonalManager = 23,
        /// <summary>
        /// يدير ادارة الموارد البشرية
        /// </summary>
        DivisionHRManager = 24,
        /// <summary>
        /// يدير ادارة المحاسبة
        /// </summary>
        DivisionChiefAccountant = 25,
        /// <summary>
        /// يدير ادارة المالية والاشراف المالي
        /// </summary>
        DivisionFinancialControler = 26,
        /// <summary>
        /// يدير ادارة المدير العام والشؤون الادارية
        /// </summary>
        DivisionGeneralManager = 27,
        /// <summary>
        /// مسؤول العلاقات الحكومية
        /// </summary>
        GovernmentRelationsOfficer = 28,
        /// <summary>
        /// مدير شؤون الموظفين
        /// </summary>
        DirectorOfHumanResources = 29,
        /// <summary>
        /// These members continue the numbering from 30 to 40 without gaps. The next free number
        /// after EmployeeRequest is 41.
        /// </summary>
        Org4 = 30,
        Org5 = 31,
        Org6 = 32,
        Org7 = 33,
        Org8 = 34,
        Org9 = 35,
        GeneralType = 36,
        ProjectManager = 37,
        Accountant = 38,
        PayrollDivisionManager = 39,
        EmployeeRequest = 40

    }
    /// <summary>
    /// HimSelfAndHisFamily is 3, which equals HimSelf (1) plus HisFamily (2). This is not a [Flags]
    /// enum, though, so the values are compared as whole codes and not tested bit by bit.
    /// </summary>
    public enum MedicalInsuranceStatus
    {
        HimSelf = 1,
        HisFamily = 2,
        HimSelfAndHisFamily = 3
    }


    /// <summary>
    /// Codes come in blocks of four consecutive numbers per request type, in the order Sending,
    /// Accept, Refuse, Cancellation. For example, Loan uses 29 to 32. Gaps between blocks, such as
    /// 13 to 16 and 85 to 92, are unused here, so a new block must not reuse a number that is
    /// already taken.
    /// </summary>
    public enum NotificationTemplateCodes
    {
        PermissionRequestSending = 1,
        PermissionRequestAccept = 2,
        PermissionRequestRefuse = 3,
        PermissionRequestCancellation = 4,

        OverTimeRequestSending = 5,
        OverTimeRequestAccept = 6,
        OverTimeRequestRefuse = 7,
        OverTimeRequestCancellation = 8,

        AirTicketRequestSending = 9,
        AirTicketRequestAccept = 10,
        AirTicketRequestRefuse = 11,
        AirTicketRequestCancellation = 12,

        FingerPrintRequestSending = 17,
        FingerPrintRequestAccept = 18,
        FingerPrintRequestRefuse = 19,
        FingerPrintRequestCancellation = 20,

        ResignationRequestSending = 21,
        ResignationRequestAccept = 22,
        ResignationRequestRefuse = 23,
        ResignationRequestCancellation = 24,

        LoanRequestSending = 29,
        LoanRequestAccept = 30,
        LoanRequestRefuse = 31,
        LoanRequestCancellation = 32,

        PromotionRequestSending = 33,
        PromotionRequestAccept = 34,
        PromotionRequestRefuse = 35,
        PromotionRequestCancellation = 36,

        VacationRequestSending = 37,
        VacationRequestAccept = 38,
        VacationRequestRefuse = 39,
        VacationRequestCancellation = 40,

        MaintenanceRequestSending = 41,
        MaintenanceRequestAccept = 42,
        MaintenanceRequestRefuse = 43,
        MaintenanceRequestCancellation = 44,

        PenaltyRequestSending = 45,
        PenaltyRequestAccept = 46,
        PenaltyRequestRefuse = 47,
        PenaltyRequestCancellation = 48,

        NewEmployeesRequestSending = 49,
        NewEmployeesRequestAccept = 50,
        NewEmployeesRequestRefuse = 51,
        NewEmployeesRequestCancellation = 52,

        BonusRequestSending = 53,
        BonusRequestAccept = 54,
        BonusRequestRefuse = 55,
        BonusRequestCancellation = 56,

        VehicleRequestSending = 57,
        VehicleRequestAccept = 58,
        VehicleRequestRefuse = 59,
        VehicleRequestCancellation = 60,

        DisclaimerRequestSending = 61,
        DisclaimerRequestAccept = 62,
        DisclaimerRequestRefuse = 63,
        DisclaimerRequestCancellation = 64,

        ChangeDayoffRequestSending = 65,
        ChangeDayoffRequestAccept = 66,
        ChangeDayoffRequestRefuse = 67,
        ChangeDayoffRequestCancellation = 68,

        GeneralRequestSending = 69,
        GeneralRequestAccept = 70,
        GeneralRequestRefuse = 71,
        GeneralRequestCancellation = 72,

        FinalApprovalForOvertimeRequestSending = 73,
        FinalApprovalForOvertimeRequestAccept = 74,
        FinalApprovalForOvertimeRequestRefuse = 75,
        FinalApprovalForOvertimeRequestCancellation = 76,

        CompensationRequestForADayOfRestSending = 77,
        CompensationRequestForADayOfRestAccept = 78,
        CompensationRequestForADayOfRestRefuse = 79,
        CompensationRequestForADayOfRestCancellation = 80,

        FinalApprovalForCompensationRequestSending = 81,
        FinalApprovalForCompensationRequestAccept = 82,
        FinalApprovalForCompensationRequestRefuse = 83,
        FinalApprovalForCompensationRequestCancellation = 84,

        TransferEmployeeRequestSending = 93,
        TransferEmployeeRequestAccept = 94,
        TransferEmployeeRequestRefuse = 95,
        TransferEmployeeRequestCancellation = 96,

        NewJobRequestSending = 97,
        NewJobRequestAccept = 98,
        NewJobRequestRefuse = 99,
        NewJobRequestCancellation = 100,

        ResidenceRequestSending = 109,
        ResidenceRequestAccept = 110,
        ResidenceRequestRefuse = 111,
        ResidenceRequestCancellation = 112,

        FinancialPaymentSending = 113,
        FinancialPaymentAccept = 114,
        FinancialPaymentRefuse = 115,
        FinancialPaymentCancellation = 116,

        FinancialPaymentHrSending = 117,
        FinancialPaymentHrAccept = 118,
        FinancialPaymentHrRefuse = 119,
        FinancialPaymentHrCancellation = 120,

        MedicalInsuranceRegistertRequestSending = 129,
        MedicalInsuranceRegistertRequestAccept = 130,
        MedicalInsuranceRegistertRequestRefuse = 131,
        MedicalInsuranceRegistertRequestCancellation = 132,

        MedicalInsuranceCancelRequestSending = 137,
        MedicalInsuranceCancelRequestAccept = 138,
        MedicalInsuranceCancelRequestRefuse = 139,
        MedicalInsuranceCancelRequestCancellation = 140,

        PrintBusinessCardRequestSending = 141,
        PrintBusinessCardRequestAccept = 142,
        PrintBusinessCardRequestRefuse = 143,
        PrintBusinessCardRequestCancellation = 144,

        BackToWorkRequestSending = 145,
        BackToWorkRequestAccept = 146,
        BackToWorkRequestRefuse = 147,
        BackToWorkRequestCancellation = 148,

        IntroductionLetterRequestSending = 149,
        IntroductionLetterRequestAccept = 150,
        IntroductionLetterRequestRefuse = 151,
        IntroductionLetterRequestCancellation = 152,

        MedicalInquiryRequestSending = 153,
        MedicalInquiryRequestAccept = 154,
        MedicalInquiryRequestRefuse = 155,
        MedicalInquiryRequestCancellation = 156,

        /// <summary>
        /// In this block the fourth code (180) is TargetRequestUpdateRequest and not a
        /// Cancellation. Code that takes the fourth slot of a block to mean cancellation will not
        /// hold for Target.
        /// </summary>
        TargetRequestSending = 177,
        TargetRequestAccept = 178,
        TargetRequestRefuse = 179,
        TargetRequestUpdateRequest = 180,

        ChanegEmployeeDataRequestSending = 181,
        ChanegEmployeeDataRequestAccept = 182,
        ChanegEmployeeDataRequestRefuse = 183,
        ChanegEmployeeDataRequestCancellationRequest = 184,

        /// <summary>
        /// ExternalTaskForcesending is spelled with a lower-case "s", unlike the other Sending
        /// members. Lookups by member name must use this exact spelling.
        /// </summary>
        ExternalTaskForcesending = 185,
        ExternalTaskForceAccept = 186,
        ExternalTaskForceRefuse = 187,
        ExternalTaskForceCancellation = 188,

        ClientTransferRequestSending = 189,
        ClientTransferRequestAccept = 190,
        ClientTransferRequestRefuse = 191,
        ClientTransferRequestCancellation = 192,

        VacationRequestFirstSignature = 193,
        VacationRequestCancelFirstSignature = 194,

        BackToWork_SignatoryApprove = 195,
        NewJob_SignatoryApprove = 196,
        Transfer_SignatoryApprove = 197,
        Target_SignatoryApprove = 198,
        MedicalInsurance_Registeration_SignatoryApprove = 199,
        MedicalInsurance_Cancel_SignatoryApprove = 200,
        GeneralResidenceRequestIsSuspendNotification = 201,
        MedicalInquiryRequestIsSuspendNotification = 202,
        VehicleRequestIsSuspendNotification = 203,
        MaintenanceRequestIsSuspendNotification = 204,
        PrintBusinessCardRequestIsSuspendNotification = 205,
        GeneralRequestIsSuspendNotification = 206,
        IntroductionletterRequestReturn = 207,
        ChangeEmployeeDataRequestReturn = 208,
        BonusRequestReturn = 209,
        FinancialRequestNeedToModifyByYou = 210,
        FinancialRequestHrNeedToModifyByYou = 211,
    }
    ///<summary>
    ///المعتمد علية 	                                       
    /// </summary>
    public enum OverTimeDependOn
    {
        ///<summary>
        ///بناء علي الحضور والانصراف
        /// </summary>
        DependOnAttendance = 0,
        ///<summary>
        ///بناء علي وقت الاجازة
        /// </summary>
        DependOnVacationTime = 1,
        ///<summary>
        ///بناء علي تفويض المهمات
        /// </summary>
        DependOnMissionPermission = 2
    }

    ///<summary>
    ///فئه القرض	                                       
    /// </summary>
    public enum LoanCategoryType
    {
        ///<summary>
        ///افتراضي
        /// </summary>
       Default =1,
        ///<summary>
        ///تسديد شهري
        /// </summary>
        Monthly =2,
        ///<summary>
        ///تسديد سنوي
        /// </summary>
        Annual = 3
    }
    /// <summary>
    /// MainType and RequestMainType have the same members and values (Request 0, Canceled 1). They
    /// are separate types, so converting from one to the other needs a cast through int.
    /// </summary>
    public enum MainType
    {
        Request = 0,
        Canceled = 1
    }
    public enum RequestMainType
    {
        Request = 0,
        Canceled = 1
    }

    /// <summary>
    /// The Arabic list above gives the meaning of each number, 1 to 11, and the members below use
    /// the same numbers in the same order. The two must change together.
    /// </summary>
    public enum OvertimeTypes
    {
        //1	عادي
        //2	في يوم الراحة
        //3	في يوم الإجازة الرسمية بدون فرق علاوة ( في حالة عدم عمل فوقي بالمسار الوظيفي)
        //4	في عطلة نهاية الاسبوع خارج أوقات العمل لموظفي الفندق الاداريين أو الفنيين البدلاء عن خارج الفندق
        //5	في الايفنتات في الفندق لموظفي الفندق الاداريين أو الفنيين البدلاء عن خارج الفندق
        //6	موظفي العاملين ذكور الودوتات بالمناسبات
        //7	موظفي العاملين اناث الودوتات بالقاعات
        //8	الصباحي للايفنتات
        //9	المسائي للايفنتات
        //10	المسائي المتأخر للايفنتات
        //11	الفترتين الصباحية والمسائية

        Normal = 1,
        /// <summary>
        /// DayoFF is spelled as it stands. Name-based parsing must use this exact casing.
        /// </summary>
        DayoFF = 2,
        Holiday = 3,
        Hotel_W = 4,
        Hotel_EventType = 5,
        Casual_M = 6,
        Casual_F = 7,
        Morning = 8,
        Evening = 9,
        Evening2 = 10,
        MorningAndEvening = 11

    }

    ///<summary>
    ///حساب الدقائق
    /// </summary>
    public enum PermissionCalcMinute
    {
        /// <summary>
        /// These values are 75 and 76, not 0 and 1. Code comparing against them must use the
        /// members rather than small literals.
        /// </summary>
        Fixed = 75,
        Flexible = 76
    }

    ///<summary>
    ///المعتمد علية 	                                       
    /// </summary>
    public enum MaxRequestCountType
    {
        /// <summary>
        /// شهريا
        /// </summary>
        Month = 1,
        /// <summary>
        /// سنويا
        /// </summary>
        Year = 2,
        /// <summary>
        /// بعد سنه من العمل
        /// </summary>
        DurationWork = 3
    }


    ///<summary>
    ///المعتمد علية 	                                       
    /// </summary>
    public enum LoanDependOn
    {
        /// <summary>
        /// بناء علي فئه الموظف 
        /// </summary>
        BandSalary = 1,
        /// <summary>
        /// بناء علي اجمالي راتبه
        /// </summary>
        TotalSalary = 2,
        /// <summary>
        /// التاسيسي
        /// </summary>
        StanderNet = 3
    }

    
    /// <summary>
    /// The values start at 1, so 0 is not a defined repeat rule. TwoTimeInService is 3, not 2; the
    /// number does not equal the allowed count.
    /// </summary>
    public enum RepeatVacationType
    {
        /// <summary>
        /// سنويا 
        /// </summary>
        Yearly = 1,
        /// <summary>
        ///مرّة خلال خدمة الموظف الحكومية
        /// </summary>
        OneTimeInService =2,
        /// <summary>
        ///مرتان خلال الخدمة الحكومه
        /// </summary>
        TwoTimeInService=3
    }

    /// <summary>
    /// The values run from 1 to 7 with no gaps. This enum is separate from the
    /// Academic_PublicationType entity exposed by the unit of work, and nothing here ties the two
    /// together.
    /// </summary>
    public enum PublicationType
    {
        Journal = 1, Conference = 2, BookChapter = 3, Book = 4, Report = 5, Patent = 6, Thesis = 7
    }
}
