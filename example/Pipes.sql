-- The tables of the kernel's default description and of the Pipes model, with one measure.
create table EX_MEASURE (ID integer primary key, NAME text);
create table EX_MEASURE_UNIT (ID integer primary key, MEASURE_ID integer, NAME text, ABBREVIATION text, A real, B real, C real, D real, IS_BASE integer);
create table EX_DOMAIN (ID integer primary key, NAME text, MEASURE_ID integer, BASE_MU_ID integer);
create table EX_UNIT_SYSTEM (ID integer primary key, NAME text);
create table EX_DOMAIN_IN_US (ID integer primary key, UNIT_SYSTEM_ID integer, DOMAIN_ID integer, MU_ID integer, DECIMALS integer);
create table EX_MATERIAL (ID integer primary key, NAME text);
create table EX_PIPE (ID integer primary key, NAME text, LENGTH real, KIND integer, NOTES blob, DRAWING blob, DOCUMENT blob, MATERIAL_ID integer);
create table EX_SECTION (ID integer primary key, PIPE_ID integer, POS integer, LENGTH real);
create table EX_COATING (ID integer primary key, PIPE_ID integer, NAME text);
insert into EX_MEASURE values (1, 'Length');
insert into EX_MEASURE_UNIT values (1, 1, 'metre', 'm', 0, 1, 1, 0, 1);
insert into EX_MEASURE_UNIT values (2, 1, 'foot', 'ft', 0, 0.3048, 1, 0, 0);
insert into EX_MEASURE_UNIT values (3, 1, 'millimetre', 'mm', 0, 0.001, 1, 0, 0);
insert into EX_DOMAIN values (1000, 'Length', 1, 1);
