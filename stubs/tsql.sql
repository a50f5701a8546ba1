-- Stand-in for SQL Server's built-ins: the T-SQL functions and operators that the service's SQL calls,
-- as PostgreSQL functions. The SQL Server stand-in applies this file when it starts.
create or replace function getdate() returns timestamp language sql as $$ select localtimestamp(3)::timestamp $$;
create or replace function dateadd(unit text, n int, d timestamp) returns timestamp language sql as $$
    select case when lower(unit) in ('wk', 'ww', 'week') then d + n * interval '7 days' end $$;
-- an int as a date counts days from 1900-01-01
create or replace function dateadd(unit text, n int, d int) returns timestamp language sql as $$
    select dateadd(unit, n, timestamp '1900-01-01' + d * interval '1 day') $$;
-- DATEDIFF(wk, a, b) counts the week boundaries (Sundays) crossed from a to b
create or replace function datediff(unit text, a timestamp, b timestamp) returns int language sql as $$
    select case when lower(unit) in ('wk', 'ww', 'week')
        then ((b::date - extract(dow from b)::int) - (a::date - extract(dow from a)::int)) / 7 end $$;
create or replace function datediff(unit text, a int, b timestamp) returns int language sql as $$
    select datediff(unit, timestamp '1900-01-01' + a * interval '1 day', b) $$;
create or replace function convert(type text, d timestamp, style int) returns text language sql as $$
    select case style when 112 then to_char(d, 'YYYYMMDD') end $$;
-- FORMAT with a .NET date pattern
create or replace function format(d timestamp, pattern text) returns text language sql as $$
    select to_char(d, replace(replace(replace(replace(replace(replace(replace(pattern,
        'yyyy', 'YYYY'), 'dd', 'DD'), 'HH', 'HH24'), 'mm', 'MI'), 'ss', 'SS'), 'ffff', 'FF4'), 'fff', 'FF3')) $$;
create or replace function serverproperty(name text) returns text language sql as $$
    select case name when 'EngineEdition' then '3' end $$;
drop operator if exists + (text, text);
create operator + (leftarg = text, rightarg = text, function = textcat);
