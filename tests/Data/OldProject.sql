-- A project file as an older version made it: no ObjectAttach or RawObject, and none of the columns UpgradeDataBase adds.
create table Project (ID integer primary key autoincrement, Name text, DBID text, CreateDate datetime, LastModifyDate datetime);
create table Tree (ID integer primary key autoincrement, Name text, TypeID integer);
create table TreeNode (ID integer primary key autoincrement, TreeID integer, ParentID integer, SeqNO integer, TreeNodeTypeID integer,
  ImageID integer, NodeName text, TemplateUniqueID text, TemplateID integer, ObjectID integer, Path text, NodeTag text);
create table Object (ID integer primary key autoincrement, Name text, Serial text, ObjectTypeID integer, FileTypeID integer,
  CategoryID integer, Cat1ID integer, Cat2ID integer, Cat3ID integer, ObjectStatusID integer, Data blob, Inc blob,
  LastModifyDate datetime, CreateDate datetime, UserID integer, IsPartSummary bit);
create table ObjectPtr (ID integer primary key autoincrement, TemplateID integer, TemplateName text, TotalNum integer);
create table ProjectInfoDict (ID integer primary key autoincrement, Name text, Token text, TheValue text, IsUser bit default 0);
create table LocalVarDict (ID integer primary key autoincrement, Name text, Var text, TheValue text);

insert into Tree(ID,Name,TypeID) values(1,'工程目录',1);
insert into ProjectInfoDict(Name,Token,TheValue,IsUser) values('项目信息:单位工程名称','XM2','Old unit',0),('施工单位:名称','SG1','Builder',0);
insert into TreeNode(TreeID,ParentID,SeqNO,TreeNodeTypeID,ImageID,NodeName) values(1,0,1,1,1,'Old folder');
