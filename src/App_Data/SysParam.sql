create table SysParam (
    sLoginImage1 nvarchar(200) not null default '',
    sLoginImage2 nvarchar(200) not null default '',
    sLoginImage3 nvarchar(200) not null default '',
    sLoginImage4 nvarchar(200) not null default ''
);
insert into SysParam default values;
