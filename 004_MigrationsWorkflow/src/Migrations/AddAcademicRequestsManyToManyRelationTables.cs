/*
 * Extends the workflow database schema in one forward step. Up adds three nullable columns to
 * WorkOrderJournal and creates twenty-five two-column link tables. Twenty-one of these pair a
 * request table's int ID with a Student ID, three pair a request with a Faculty, AcademicGroup or
 * Practice row, and one pairs WorkOrder with WorkOrderJournal. Each link table has a composite
 * primary key over both columns and two cascading foreign keys, so a row lasts only while both
 * ends exist. Indexes and a restricted foreign key from WorkOrderJournal.WorkerID to AspNetUsers
 * come last, because they can only name tables and columns created earlier in the method.
 */
using DAL.Workflow.ApplicationContext;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Migrations.Workflow.Migrations
{
    [DbContext(typeof(WorkflowContext))]
    [Migration("20210208094005_AddAcademicRequestsManyToManyRelationTables")]
    public partial class AddAcademicRequestsManyToManyRelationTables : Migration
    {
        /// <summary>
        /// Runs when the database is updated to this migration. EF Core applies it to the
        /// WorkflowContext database named in the DbContext attribute and then records the Migration
        /// attribute's ID in its history table, so a database that already holds that ID skips it.
        /// Each migrationBuilder call only queues an operation. The SQL is generated and executed
        /// afterwards in call order, which is why the columns and tables come before the indexes
        /// and the foreign key that refer to them.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // WorkOrderLogSource is added as nullable, so existing WorkOrderJournal rows receive
            // NULL and no default value is needed. Within this migration it gets neither an index
            // nor a foreign key, so any bigint value, or none, is accepted.
            migrationBuilder.AddColumn<long>(
                name: "WorkOrderLogSource",
                table: "WorkOrderJournal",
                type: "bigint",
                nullable: true);

            // Nullable like the other two new columns, so rows written before this migration stay
            // valid with NULL in WorkerDescription, and code that reads it must accept a missing
            // value.
            migrationBuilder.AddColumn<string>(
                name: "WorkerDescription",
                table: "WorkOrderJournal",
                type: "nvarchar(max)",
                maxLength: 50,
                nullable: true);

            // WorkerID holds the key of a user row. It is nullable so older journal rows need no
            // worker. It is declared bigint, which has to match the type of AspNetUsers.Id for the
            // foreign key at the end of Up to be created; its index is created further down.
            migrationBuilder.AddColumn<long>(
                name: "WorkerID",
                table: "WorkOrderJournal",
                type: "bigint",
                nullable: true);

            // First of the request-to-student link tables. One row records that a given
            // AcademicCitationRequest involves a given Student, so a request can cover many
            // students and a student can appear in many requests. The request side is int and the
            // student side bigint, and each has to match the type of the ID column it references,
            // or creating the foreign keys fails.
            migrationBuilder.CreateTable(
                name: "AcademicCitationRequestStudent",
                columns: table => new
                {
                    AcademicCitationRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes the pair unique. For example, (7, 42) can be stored
                    // once; inserting (7, 42) again violates the key, while (7, 43) or (8, 42) are
                    // accepted. Neither column may be NULL, since both belong to the key. Because
                    // the request ID leads the key, the key's index also serves lookups of all
                    // students for one request.
                    table.PrimaryKey("PK_AcademicCitationRequestStudent", x => new { x.AcademicCitationRequestID, x.StudentIDID });
                    // Cascade on the request side: deleting AcademicCitationRequest 7 removes each
                    // link row whose AcademicCitationRequestID is 7, such as (7, 42) and (7, 43),
                    // while the Student rows themselves stay.
                    table.ForeignKey(
                        name: "FK_AcademicCitationRequestStudent_AcademicCitationRequest_AcademicCitationRequestID",
                        column: x => x.AcademicCitationRequestID,
                        principalTable: "AcademicCitationRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade on the student side: deleting Student 42 removes (7, 42) here, and
                    // the same kind of constraint in the other twenty student link tables removes
                    // their rows holding 42. This key also rejects an insert whose StudentIDID has
                    // no matching Student.ID.
                    table.ForeignKey(
                        name: "FK_AcademicCitationRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as the table above, linking AcademicStatementRequest to Student. The two
            // tables are independent, so a student can be linked to a citation request and to a
            // statement request separately.
            migrationBuilder.CreateTable(
                name: "AcademicStatementRequestStudent",
                columns: table => new
                {
                    AcademicStatementRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The key, foreign key and index names here and in the following tables are
                    // fixed strings, so a later migration that drops or renames one of them has to
                    // use exactly these names.
                    table.PrimaryKey("PK_AcademicStatementRequestStudent", x => new { x.AcademicStatementRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_AcademicStatementRequestStudent_AcademicStatementRequest_AcademicStatementRequestID",
                        column: x => x.AcademicStatementRequestID,
                        principalTable: "AcademicStatementRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Removing a student clears its statement-request links just as it clears its
                    // citation-request links, without touching the requests.
                    table.ForeignKey(
                        name: "FK_AcademicStatementRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ChangeStudentStateRequest to Student with the same pair key and cascading
            // deletes, so removing either end of a pair also removes the pair.
            migrationBuilder.CreateTable(
                name: "ChangeStudentStateRequestStudent",
                columns: table => new
                {
                    ChangeStudentStateRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // A single state-change request can list several students, each at most once;
                    // listing the same student under a second request is a separate, allowed row.
                    table.PrimaryKey("PK_ChangeStudentStateRequestStudent", x => new { x.ChangeStudentStateRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ChangeStudentStateRequestStudent_ChangeStudentStateRequest_ChangeStudentStateRequestID",
                        column: x => x.ChangeStudentStateRequestID,
                        principalTable: "ChangeStudentStateRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ChangeStudentStateRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unlike the student tables, this one pairs CreateFacultyRequest with rows of Faculty
            // through the column FoundFacultyIDID. That column is still bigint while the request
            // ID is int.
            migrationBuilder.CreateTable(
                name: "CreateFacultyRequestFaculty",
                columns: table => new
                {
                    CreateFacultyRequestID = table.Column<int>(type: "int", nullable: false),
                    FoundFacultyIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // One request can be linked to several faculties and one faculty to several
                    // requests, but each pairing only once.
                    table.PrimaryKey("PK_CreateFacultyRequestFaculty", x => new { x.CreateFacultyRequestID, x.FoundFacultyIDID });
                    table.ForeignKey(
                        name: "FK_CreateFacultyRequestFaculty_CreateFacultyRequest_CreateFacultyRequestID",
                        column: x => x.CreateFacultyRequestID,
                        principalTable: "CreateFacultyRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from Faculty: deleting a Faculty row removes its links to
                    // CreateFacultyRequest rows, not the requests themselves.
                    table.ForeignKey(
                        name: "FK_CreateFacultyRequestFaculty_Faculty_FoundFacultyIDID",
                        column: x => x.FoundFacultyIDID,
                        principalTable: "Faculty",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Pairs CreateGroupRequest with AcademicGroup rows through AcademicGroupIDID, with the
            // same int and bigint split as the other link tables.
            migrationBuilder.CreateTable(
                name: "CreateGroupRequestGroup",
                columns: table => new
                {
                    CreateGroupRequestID = table.Column<int>(type: "int", nullable: false),
                    AcademicGroupIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CreateGroupRequestGroup", x => new { x.CreateGroupRequestID, x.AcademicGroupIDID });
                    // Here the foreign key to the partner table is declared before the one to the
                    // request table. The order of ForeignKey calls inside the constraints block
                    // does not change their effect, since each has its own name and column.
                    table.ForeignKey(
                        name: "FK_CreateGroupRequestGroup_AcademicGroup_AcademicGroupIDID",
                        column: x => x.AcademicGroupIDID,
                        principalTable: "AcademicGroup",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CreateGroupRequestGroup_CreateGroupRequest_CreateGroupRequestID",
                        column: x => x.CreateGroupRequestID,
                        principalTable: "CreateGroupRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Pairs CreatePracticeRequest with rows of the Practice table through
            // EducationPracticeIDID. The column name and the referenced table name differ, so a
            // hand-written join must target Practice.
            migrationBuilder.CreateTable(
                name: "CreatePracticeRequestPractice",
                columns: table => new
                {
                    CreatePracticeRequestID = table.Column<int>(type: "int", nullable: false),
                    EducationPracticeIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // Request ID first, practice ID second, matching the order of the columns; the
                    // separate index on the practice column is created below.
                    table.PrimaryKey("PK_CreatePracticeRequestPractice", x => new { x.CreatePracticeRequestID, x.EducationPracticeIDID });
                    table.ForeignKey(
                        name: "FK_CreatePracticeRequestPractice_CreatePracticeRequest_CreatePracticeRequestID",
                        column: x => x.CreatePracticeRequestID,
                        principalTable: "CreatePracticeRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a Practice row cascades to its link rows here and leaves the
                    // CreatePracticeRequest rows in place.
                    table.ForeignKey(
                        name: "FK_CreatePracticeRequestPractice_Practice_EducationPracticeIDID",
                        column: x => x.EducationPracticeIDID,
                        principalTable: "Practice",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links CreateStudentsToGroupRequest to Student. The long request column name still
            // holds the plain int key of that request table.
            migrationBuilder.CreateTable(
                name: "CreateStudentsToGroupRequestStudent",
                columns: table => new
                {
                    CreateStudentsToGroupRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // A request to add students to a group can hold many students; the same
                    // student listed twice for one request is rejected by this key.
                    table.PrimaryKey("PK_CreateStudentsToGroupRequestStudent", x => new { x.CreateStudentsToGroupRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_CreateStudentsToGroupRequestStudent_CreateStudentsToGroupRequest_CreateStudentsToGroupRequestID",
                        column: x => x.CreateStudentsToGroupRequestID,
                        principalTable: "CreateStudentsToGroupRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CreateStudentsToGroupRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ExpelStudentFromJustifiedReasonRequest to Student with the composite key and
            // two cascading foreign keys used throughout.
            migrationBuilder.CreateTable(
                name: "ExpelStudentFromJustifiedReasonRequestStudent",
                columns: table => new
                {
                    ExpelStudentFromJustifiedReasonRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // For example, pairs (3, 42) and (3, 57) can both exist, recording two
                    // students under request 3, but (3, 42) only once.
                    table.PrimaryKey("PK_ExpelStudentFromJustifiedReasonRequestStudent", x => new { x.ExpelStudentFromJustifiedReasonRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ExpelStudentFromJustifiedReasonRequestStudent_ExpelStudentFromJustifiedReasonRequest_ExpelStudentFromJustifiedReasonRequestID",
                        column: x => x.ExpelStudentFromJustifiedReasonRequestID,
                        principalTable: "ExpelStudentFromJustifiedReasonRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExpelStudentFromJustifiedReasonRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ExpelStudentFromStateInstitutionRequest to Student. It is independent of the
            // other expel tables, so a student can appear in several of them at once.
            migrationBuilder.CreateTable(
                name: "ExpelStudentFromStateInstitutionRequestStudent",
                columns: table => new
                {
                    ExpelStudentFromStateInstitutionRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExpelStudentFromStateInstitutionRequestStudent", x => new { x.ExpelStudentFromStateInstitutionRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ExpelStudentFromStateInstitutionRequestStudent_ExpelStudentFromStateInstitutionRequest_ExpelStudentFromStateInstitutionRequestID",
                        column: x => x.ExpelStudentFromStateInstitutionRequestID,
                        principalTable: "ExpelStudentFromStateInstitutionRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExpelStudentFromStateInstitutionRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ExpelStudentFromUniversityByTransferRequest to Student, again with cascading
            // deletes from both ends.
            migrationBuilder.CreateTable(
                name: "ExpelStudentFromUniversityByTransferRequestStudent",
                columns: table => new
                {
                    ExpelStudentFromUniversityByTransferRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ExpelStudentFromUniversityByTransferRequestStudent", x => new { x.ExpelStudentFromUniversityByTransferRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ExpelStudentFromUniversityByTransferRequestStudent_ExpelStudentFromUniversityByTransferRequest_ExpelStudentFromUniversityByTransferRequestID",
                        column: x => x.ExpelStudentFromUniversityByTransferRequestID,
                        principalTable: "ExpelStudentFromUniversityByTransferRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ExpelStudentFromUniversityByTransferRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links KeenInternshipReportRequest to Student. This table and the Pass, Sign and
            // Surrender internship report tables below are separate, so linking a student to one
            // of them does not link it to the others.
            migrationBuilder.CreateTable(
                name: "KeenInternshipReportRequestStudent",
                columns: table => new
                {
                    KeenInternshipReportRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_KeenInternshipReportRequestStudent", x => new { x.KeenInternshipReportRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_KeenInternshipReportRequestStudent_KeenInternshipReportRequest_KeenInternshipReportRequestID",
                        column: x => x.KeenInternshipReportRequestID,
                        principalTable: "KeenInternshipReportRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_KeenInternshipReportRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links PassInternshipReportRequest to Student with the same pair key and cascade
            // rules.
            migrationBuilder.CreateTable(
                name: "PassInternshipReportRequestStudent",
                columns: table => new
                {
                    PassInternshipReportRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PassInternshipReportRequestStudent", x => new { x.PassInternshipReportRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_PassInternshipReportRequestStudent_PassInternshipReportRequest_PassInternshipReportRequestID",
                        column: x => x.PassInternshipReportRequestID,
                        principalTable: "PassInternshipReportRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_PassInternshipReportRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ReceiveAcademicCitationRequest to Student. It is distinct from
            // AcademicCitationRequestStudent above, with its own key and its own foreign key to
            // Student.
            migrationBuilder.CreateTable(
                name: "ReceiveAcademicCitationRequestStudent",
                columns: table => new
                {
                    ReceiveAcademicCitationRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReceiveAcademicCitationRequestStudent", x => new { x.ReceiveAcademicCitationRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ReceiveAcademicCitationRequestStudent_ReceiveAcademicCitationRequest_ReceiveAcademicCitationRequestID",
                        column: x => x.ReceiveAcademicCitationRequestID,
                        principalTable: "ReceiveAcademicCitationRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ReceiveAcademicCitationRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ReceiveAcademicStatementRequest to Student, separate from
            // AcademicStatementRequestStudent in the same way.
            migrationBuilder.CreateTable(
                name: "ReceiveAcademicStatementRequestStudent",
                columns: table => new
                {
                    ReceiveAcademicStatementRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReceiveAcademicStatementRequestStudent", x => new { x.ReceiveAcademicStatementRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ReceiveAcademicStatementRequestStudent_ReceiveAcademicStatementRequest_ReceiveAcademicStatementRequestID",
                        column: x => x.ReceiveAcademicStatementRequestID,
                        principalTable: "ReceiveAcademicStatementRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ReceiveAcademicStatementRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links RestoreStudentRequest to Student, but the student column here is spelled
            // StudentIDId rather than StudentIDID. The key, the foreign key below and the index
            // IX_RestoreStudentRequestStudent_StudentIDId all use this spelling, so renaming it
            // means changing all three together.
            migrationBuilder.CreateTable(
                name: "RestoreStudentRequestStudent",
                columns: table => new
                {
                    RestoreStudentRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDId = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key uses the StudentIDId spelling as its second column;
                    // otherwise the uniqueness rule matches the other link tables.
                    table.PrimaryKey("PK_RestoreStudentRequestStudent", x => new { x.RestoreStudentRequestID, x.StudentIDId });
                    table.ForeignKey(
                        name: "FK_RestoreStudentRequestStudent_RestoreStudentRequest_RestoreStudentRequestID",
                        column: x => x.RestoreStudentRequestID,
                        principalTable: "RestoreStudentRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RestoreStudentRequestStudent_Student_StudentIDId",
                        column: x => x.StudentIDId,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links RevokeStudentStateRequest to Student with the standard composite key and
            // cascading foreign keys.
            migrationBuilder.CreateTable(
                name: "RevokeStudentStateRequestStudent",
                columns: table => new
                {
                    RevokeStudentStateRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RevokeStudentStateRequestStudent", x => new { x.RevokeStudentStateRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_RevokeStudentStateRequestStudent_RevokeStudentStateRequest_RevokeStudentStateRequestID",
                        column: x => x.RevokeStudentStateRequestID,
                        principalTable: "RevokeStudentStateRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_RevokeStudentStateRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links ScholarshipRequest to Student; a student can be attached to many scholarship
            // requests, each only once.
            migrationBuilder.CreateTable(
                name: "ScholarshipRequestStudent",
                columns: table => new
                {
                    ScholarshipRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ScholarshipRequestStudent", x => new { x.ScholarshipRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_ScholarshipRequestStudent_ScholarshipRequest_ScholarshipRequestID",
                        column: x => x.ScholarshipRequestID,
                        principalTable: "ScholarshipRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_ScholarshipRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links SignInternshipReportRequest to Student, kept apart from the other internship
            // report link tables.
            migrationBuilder.CreateTable(
                name: "SignInternshipReportRequestStudent",
                columns: table => new
                {
                    SignInternshipReportRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SignInternshipReportRequestStudent", x => new { x.SignInternshipReportRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_SignInternshipReportRequestStudent_SignInternshipReportRequest_SignInternshipReportRequestID",
                        column: x => x.SignInternshipReportRequestID,
                        principalTable: "SignInternshipReportRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SignInternshipReportRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links StudentCertificateRequest to Student with the same composite key and two
            // cascading foreign keys.
            migrationBuilder.CreateTable(
                name: "StudentCertificateRequestStudent",
                columns: table => new
                {
                    StudentCertificateRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_StudentCertificateRequestStudent", x => new { x.StudentCertificateRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_StudentCertificateRequestStudent_StudentCertificateRequest_StudentCertificateRequestID",
                        column: x => x.StudentCertificateRequestID,
                        principalTable: "StudentCertificateRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_StudentCertificateRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links SurrenderInternshipReportRequest to Student, the last of the four internship
            // report link tables.
            migrationBuilder.CreateTable(
                name: "SurrenderInternshipReportRequestStudent",
                columns: table => new
                {
                    SurrenderInternshipReportRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SurrenderInternshipReportRequestStudent", x => new { x.SurrenderInternshipReportRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_SurrenderInternshipReportRequestStudent_SurrenderInternshipReportRequest_SurrenderInternshipReportRequestID",
                        column: x => x.SurrenderInternshipReportRequestID,
                        principalTable: "SurrenderInternshipReportRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_SurrenderInternshipReportRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links TransferStudentRequest to Student. From here on, the Student foreign key is
            // declared before the request foreign key, which has no effect on behaviour.
            migrationBuilder.CreateTable(
                name: "TransferStudentRequestStudent",
                columns: table => new
                {
                    TransferStudentRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    // The key still lists the request ID first, so lookups by request use the
                    // key's index whatever order the foreign keys are declared in.
                    table.PrimaryKey("PK_TransferStudentRequestStudent", x => new { x.TransferStudentRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_TransferStudentRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TransferStudentRequestStudent_TransferStudentRequest_TransferStudentRequestID",
                        column: x => x.TransferStudentRequestID,
                        principalTable: "TransferStudentRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links TransferStudentsToNextCourseRequest to Student, so one request can move many
            // students and each student appears once per request.
            migrationBuilder.CreateTable(
                name: "TransferStudentsToNextCourseRequestStudent",
                columns: table => new
                {
                    TransferStudentsToNextCourseRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransferStudentsToNextCourseRequestStudent", x => new { x.TransferStudentsToNextCourseRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_TransferStudentsToNextCourseRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TransferStudentsToNextCourseRequestStudent_TransferStudentsToNextCourseRequest_TransferStudentsToNextCourseRequestID",
                        column: x => x.TransferStudentsToNextCourseRequestID,
                        principalTable: "TransferStudentsToNextCourseRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links TransferStudentsToNextEducationPeriodRequest to Student with the same rules as
            // the course transfer table above.
            migrationBuilder.CreateTable(
                name: "TransferStudentsToNextEducationPeriodRequestStudent",
                columns: table => new
                {
                    TransferStudentsToNextEducationPeriodRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TransferStudentsToNextEducationPeriodRequestStudent", x => new { x.TransferStudentsToNextEducationPeriodRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_TransferStudentsToNextEducationPeriodRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TransferStudentsToNextEducationPeriodRequestStudent_TransferStudentsToNextEducationPeriodRequest_TransferStudentsToNextEducationPeriodRequestID",
                        column: x => x.TransferStudentsToNextEducationPeriodRequestID,
                        principalTable: "TransferStudentsToNextEducationPeriodRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links VisitLecturesRequest to Student. It is the last request-to-student table, with
            // cascading deletes from both sides.
            migrationBuilder.CreateTable(
                name: "VisitLecturesRequestStudent",
                columns: table => new
                {
                    VisitLecturesRequestID = table.Column<int>(type: "int", nullable: false),
                    StudentIDID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_VisitLecturesRequestStudent", x => new { x.VisitLecturesRequestID, x.StudentIDID });
                    table.ForeignKey(
                        name: "FK_VisitLecturesRequestStudent_Student_StudentIDID",
                        column: x => x.StudentIDID,
                        principalTable: "Student",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_VisitLecturesRequestStudent_VisitLecturesRequest_VisitLecturesRequestID",
                        column: x => x.VisitLecturesRequestID,
                        principalTable: "VisitLecturesRequest",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // The one link table with two bigint columns. It pairs WorkOrder rows with
            // WorkOrderJournal rows and puts WorkOrdersID first in the key, so the key's index
            // serves lookups by work order and the separate index on WorkOrderJournalID, created
            // below, serves lookups by journal.
            migrationBuilder.CreateTable(
                name: "WorkOrderJournalWorkOrder",
                columns: table => new
                {
                    WorkOrdersID = table.Column<long>(type: "bigint", nullable: false),
                    WorkOrderJournalID = table.Column<long>(type: "bigint", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_WorkOrderJournalWorkOrder", x => new { x.WorkOrdersID, x.WorkOrderJournalID });
                    table.ForeignKey(
                        name: "FK_WorkOrderJournalWorkOrder_WorkOrder_WorkOrdersID",
                        column: x => x.WorkOrdersID,
                        principalTable: "WorkOrder",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a journal removes its links to work orders and deleting a work
                    // order removes its links to journals, so this table never blocks either
                    // deletion.
                    table.ForeignKey(
                        name: "FK_WorkOrderJournalWorkOrder_WorkOrderJournal_WorkOrderJournalID",
                        column: x => x.WorkOrderJournalID,
                        principalTable: "WorkOrderJournal",
                        principalColumn: "ID",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes the new WorkerID column so that finding the journal rows of one user does
            // not scan the whole table. That includes the check the database runs when an
            // AspNetUsers row is deleted under the restricted key added last. Rows with NULL are
            // indexed too but never match a user.
            migrationBuilder.CreateIndex(
                name: "IX_WorkOrderJournal_WorkerID",
                table: "WorkOrderJournal",
                column: "WorkerID");

            // Each of these indexes covers the second key column of a link table. The primary
            // key's index is ordered by request ID first, so it cannot serve a search by student
            // alone; this index can. For example, it supports listing all citation requests of
            // Student 42, or finding the rows to remove when that student is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AcademicCitationRequestStudent_StudentIDID",
                table: "AcademicCitationRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_AcademicStatementRequestStudent_StudentIDID",
                table: "AcademicStatementRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ChangeStudentStateRequestStudent_StudentIDID",
                table: "ChangeStudentStateRequestStudent",
                column: "StudentIDID");

            // Indexes the Faculty side of the faculty link table, used the same way when a Faculty
            // row is deleted or searched for.
            migrationBuilder.CreateIndex(
                name: "IX_CreateFacultyRequestFaculty_FoundFacultyIDID",
                table: "CreateFacultyRequestFaculty",
                column: "FoundFacultyIDID");

            // Indexes the AcademicGroup side, so deleting a group can find its link rows directly.
            migrationBuilder.CreateIndex(
                name: "IX_CreateGroupRequestGroup_AcademicGroupIDID",
                table: "CreateGroupRequestGroup",
                column: "AcademicGroupIDID");

            // Indexes the Practice side through EducationPracticeIDID, the column that does not
            // lead its table's key.
            migrationBuilder.CreateIndex(
                name: "IX_CreatePracticeRequestPractice_EducationPracticeIDID",
                table: "CreatePracticeRequestPractice",
                column: "EducationPracticeIDID");

            migrationBuilder.CreateIndex(
                name: "IX_CreateStudentsToGroupRequestStudent_StudentIDID",
                table: "CreateStudentsToGroupRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ExpelStudentFromJustifiedReasonRequestStudent_StudentIDID",
                table: "ExpelStudentFromJustifiedReasonRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ExpelStudentFromStateInstitutionRequestStudent_StudentIDID",
                table: "ExpelStudentFromStateInstitutionRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ExpelStudentFromUniversityByTransferRequestStudent_StudentIDID",
                table: "ExpelStudentFromUniversityByTransferRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_KeenInternshipReportRequestStudent_StudentIDID",
                table: "KeenInternshipReportRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_PassInternshipReportRequestStudent_StudentIDID",
                table: "PassInternshipReportRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ReceiveAcademicCitationRequestStudent_StudentIDID",
                table: "ReceiveAcademicCitationRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ReceiveAcademicStatementRequestStudent_StudentIDID",
                table: "ReceiveAcademicStatementRequestStudent",
                column: "StudentIDID");

            // Indexes the column under its own spelling StudentIDId, and the index name carries
            // that spelling too.
            migrationBuilder.CreateIndex(
                name: "IX_RestoreStudentRequestStudent_StudentIDId",
                table: "RestoreStudentRequestStudent",
                column: "StudentIDId");

            migrationBuilder.CreateIndex(
                name: "IX_RevokeStudentStateRequestStudent_StudentIDID",
                table: "RevokeStudentStateRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_ScholarshipRequestStudent_StudentIDID",
                table: "ScholarshipRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_SignInternshipReportRequestStudent_StudentIDID",
                table: "SignInternshipReportRequestStudent",
                column: "StudentIDID");

        
            migrationBuilder.CreateIndex(
                name: "IX_SurrenderInternshipReportRequestStudent_StudentIDID",
                table: "SurrenderInternshipReportRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_TransferStudentRequestStudent_StudentIDID",
                table: "TransferStudentRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_TransferStudentsToNextCourseRequestStudent_StudentIDID",
                table: "TransferStudentsToNextCourseRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_TransferStudentsToNextEducationPeriodRequestStudent_StudentIDID",
                table: "TransferStudentsToNextEducationPeriodRequestStudent",
                column: "StudentIDID");

            migrationBuilder.CreateIndex(
                name: "IX_VisitLecturesRequestStudent_StudentIDID",
                table: "VisitLecturesRequestStudent",
                column: "StudentIDID");

            // For the work-order link table, the index goes on WorkOrderJournalID, the column that
            // does not lead its primary key.
            migrationBuilder.CreateIndex(
                name: "IX_WorkOrderJournalWorkOrder_WorkOrderJournalID",
                table: "WorkOrderJournalWorkOrder",
                column: "WorkOrderJournalID");

            // Added last, once the WorkerID column and its index exist. Restrict means the
            // database refuses to delete an AspNetUsers row while any WorkOrderJournal.WorkerID
            // still holds its Id. For example, deleting user 5 fails while a journal row has
            // WorkerID 5, until that row is set to NULL or removed. Inserts are checked too:
            // WorkerID must be NULL or match an existing Id, which is spelled as in AspNetUsers
            // rather than ID as elsewhere.
            migrationBuilder.AddForeignKey(
                name: "FK_WorkOrderJournal_AspNetUsers_WorkerID",
                table: "WorkOrderJournal",
                column: "WorkerID",
                principalTable: "AspNetUsers",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);
        }
    }
}
