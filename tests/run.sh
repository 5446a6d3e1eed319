#!/bin/bash
# 编译站点，然后在测试自己的端口上用新的 SQLite 文件和图片目录起站点，用 curl 测页面的三个功能
cd "$(dirname "$0")/.."
SITE=src
dotnet build -v q $SITE || exit 1
IMAGES=$SITE/images/loginCarousel
TMP=$(mktemp -d)
export PORT=18080 FCGI_PORT=19000 DB=$TMP/test.db
rm -rf $IMAGES
bash start.sh > $TMP/start.log 2>&1 &
trap 'kill $!; wait; rm -rf $TMP $IMAGES' EXIT
URL=http://127.0.0.1:$PORT/BRADELOR_BaseData_loginCarouselImages.aspx
for i in $(seq 120); do curl -sf -o /dev/null $URL && break; sleep 1; done
printf 'png' > $TMP/a.png
passed=0 failed=0

check()
{
    if grep -qF "$2" <<< "${3-$PAGE}"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1: $2"; fi
}

# 按下一个按钮：带回上一页的 __VIEWSTATE 和 __EVENTVALIDATION
post()
{
    PAGE=$(curl -s --form-string "__VIEWSTATE=$(grep -o '__VIEWSTATE" value="[^"]*' <<< "$PAGE" | cut -d'"' -f3)" \
        --form-string "__EVENTVALIDATION=$(grep -o '__EVENTVALIDATION" value="[^"]*' <<< "$PAGE" | cut -d'"' -f3)" \
        -F "$1=x" "${@:2}" $URL)
}

PAGE=$(curl -s $URL)
post Button1 -F "FileUpload1=@$TMP/a.png;type=image/png"
check upload 'id="Image1" src="/images/loginCarousel/a.png"'
check upload "images: a.png." "images: $(ls $IMAGES)."

post Button3 -F "FileUpload3=@$TMP/a.png;type=image/png;filename=c.png"
PAGE=$(curl -s $URL)
check see 'id="Image1" src="/images/loginCarousel/a.png"'
check see 'id="Image3" src="/images/loginCarousel/c.png"'
check see 'id="Image2" src=""'

post Button5
check delete '删除成功！'
check delete 'id="Image1" src=""'
PAGE=$(curl -s $URL)
check delete 'id="Image1" src=""'
check delete "images: c.png." "images: $(ls $IMAGES)."

post Button2
check "no file" '你还没有选择文件'
post Button3 -F "FileUpload3=@$TMP/a.png;type=text/plain;filename=x.txt"
check "not an image" '文件格式不正确！'
post Button3 -F "FileUpload3=@$TMP/a.png;type=image/png;filename=x.aspx"
check "not an image" '文件格式不正确！'
PAGE=$(curl -s $URL)
check "not an image" 'id="Image3" src="/images/loginCarousel/c.png"'
post Button6
check "empty slot" '不存在图片！'

echo "$passed passed, $failed failed"
[ $failed = 0 ]
